using UnityEngine;

/// <summary>
/// This class has no behaviour of its own because both Unity callbacks are empty.
/// </summary>
public class TabComponent : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
    }

    // Update is called once per frame
    void Update()
    {
    }
}
