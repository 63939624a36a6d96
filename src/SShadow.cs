using UnityEngine;

/// <summary>The unit's shadow on the ground.</summary>
public class SShadow : MonoBehaviour
{
    public Transform center;

    /// <summary>Puts the shadow under center, on the ground.</summary>
    public void setPos()
    {
        if (center != null)
        {
            transform.position = new Vector3(center.position.x, 0, center.position.z);
        }
    }
}
