/*
 * Declares an empty MonoBehaviour and an empty plain class.
 */
using UnityEngine;

namespace DorlaVia.Notifications.DebugOptions
{
    public class NotificationDebugOptionsInitializer : MonoBehaviour
    {
    }

    public class NotificationDebugOptions
    {
    }
}
