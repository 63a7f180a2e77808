using UnityEngine;

namespace Assets.Scripts.Objects.Chests
{
    /// <summary>
    /// Holds no data or behaviour; both Unity callbacks are empty.
    /// </summary>
    public class ChestItemsConstants : MonoBehaviour
    {
        // Start is called before the first frame update
        void Start()
        {
        
        }

        // Update is called once per frame
        void Update()
        {
        
        }
    }
}
