/*
 * Shows "+N" for the added skulls, restarts the animator through its Reset trigger and keeps a
 * callback that AfterSkullAdded invokes if it is set.
 */
using TMPro;
using UnityEngine;

public class SkullAddedAnimation : MonoBehaviour
{
    public TextMeshProUGUI AddedSkull;
    public Animator Animator;

    public delegate void SkullAdded();

    SkullAdded returnAfterAnimation;

    public void AddSkull(int addedSkull, SkullAdded skullAddedCallbakc)
    {
        gameObject.SetActive(true);
        Animator.SetTrigger("Reset");
        AddedSkull.text = "+" + addedSkull;
        // Each call replaces the stored callback, which is never cleared after it runs.
        returnAfterAnimation = skullAddedCallbakc;
    }

    public void AfterSkullAdded()
    {
        if (returnAfterAnimation != null)
        {
            returnAfterAnimation();
        }
    }
}
