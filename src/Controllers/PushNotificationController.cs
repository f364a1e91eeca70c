/*
 * An empty MonoBehaviour with no fields or methods, so attaching it does nothing.
 */
using UnityEngine;

namespace WOK.Controllers
{
    public class PushNotificationController : MonoBehaviour
    {

    }
}
