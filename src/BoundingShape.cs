using UnityEngine;

public class BoundingShape : MonoBehaviour
{
    public bool physicalBarrier = true;

    /// <summary>
    /// Returns true if the point was outside; point is changed only when it is pushed back.
    /// </summary>
    public virtual bool ConstrainPoint( ref Vector3 point )
    {
        // Should never actually get called: use derivatives.
        return false;
    }
}
