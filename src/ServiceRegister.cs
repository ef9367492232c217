/*
 * Registers the assigned component under its concrete type when the object wakes.
 */
using UnityEngine;

public class ServiceRegister : MonoBehaviour
{
    public MonoBehaviour component;
    void Awake()
    {
        ServiceLocator.Register(component);
    }

  
}
