/*
 * Interface that is called with the new edit target and the previous one.
 */
using UnityEngine;

public interface EditTargetListener
{
    void OnEditTargetChanged(GameObject newTarget, GameObject oldTarget);
}
