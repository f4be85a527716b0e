using System.Linq;
using UnityEngine;

public static class MHGameObjectManager
{
    /// <summary>
    /// The topmost object with a collider under the screen point, or null.
    /// </summary>
    public static GameObject GetClickedObject2D(Vector2 v2Point, Camera camera)
    {
        Collider2D collider = Physics2D.OverlapPoint(camera.ScreenToWorldPoint(v2Point));
        return collider == null ? null : collider.gameObject;
    }

    /// <summary>
    /// Every object with a collider under the screen point, topmost first, or null when there is none.
    /// </summary>
    public static GameObject[] GetClickedObjects2D(Vector2 v2Point, Camera camera)
    {
        Collider2D[] colliders = Physics2D.OverlapPointAll(camera.ScreenToWorldPoint(v2Point));
        return colliders.Length == 0 ? null : colliders.Select(c => c.gameObject).ToArray();
    }

    public static GameObject GetFirstChildToHaveString(GameObject goParent, string sText)
    {
        foreach (Transform child in goParent.transform)
        {
            if (child.name.Contains(sText))
                return child.gameObject;
        }
        return null;
    }

    /// <summary>
    /// Shows the child named sName and hides the others.
    /// </summary>
    public static void ChildDisable(GameObject goParent, string sName)
    {
        foreach (Transform child in goParent.transform)
        {
            child.gameObject.SetActive(child.name.Equals(sName));
        }
    }

    public static void AllChildDestroy(GameObject goParent)
    {
        foreach (Transform child in goParent.transform)
        {
            Object.Destroy(child.gameObject);
        }
    }

    public static GameObject CreateGameObject(GameObject goParent, GameObject goPrefab, Vector2 v2LocalPosition)
    {
        GameObject go = Object.Instantiate(goPrefab, goParent.transform);
        go.transform.localPosition = v2LocalPosition;
        go.SetActive(true);
        return go;
    }
}
