/*
 * Unity component with no state or behavior beyond MonoBehaviour.
 */
using UnityEngine;


public class ServerConfList : MonoBehaviour
{
    public ServerConfList() : base()
    {}
}
