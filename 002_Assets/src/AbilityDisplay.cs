/*
 * Shows one ability in a card-upgrade view: name, icon and a description panel that opens and
 * closes. Subclasses override SetUp to fill these fields. The open state is read from and written
 * to the description object's active flag, so no separate field keeps it.
 */
using Assets.Scripts.Objects.LeveledCards;
using I2.Loc;
using UnityEngine;
using UnityEngine.UI;


public class AbilityDisplay : MonoBehaviour
{
    public Localize Name;
    public Image Icon;
    public GameObject description;
    public Localize descriptionText;
    public Button showBtn;

    public LocalizationParamsManager paramsDesc;
    public string ID;

    protected Assets.Scripts.Windows.UpgradeCardController cardControler;


    /// <summary>
    /// Reads false when no description object is assigned, and setting it then does nothing.
    /// </summary>
    protected bool openAbility
    {
        get
        {
            return description == null ? false : description.activeSelf;
        }
        set
        {
            if (description != null)
            {
                description.SetActive(value);
            }
        }
    }

    void OnEnable()
    {
    }

    void OnDisable()
    {
    }

    /// <summary>
    /// Flips the panel, so each click alternately shows and hides the description.
    /// </summary>
    public void AbilityClick()
    {
        openAbility = !openAbility;
        description.SetActive(openAbility);
    }

    public virtual void SetUp(Card card, Assets.Scripts.Windows.UpgradeCardController controller, int level,bool levelUP, int SelectedAbility)
    {
        // Keeps whatever open state the panel had before SetUp was called.
        if (description)
        {
            description.SetActive(openAbility);
        }
        cardControler = controller;

    }




}
