/*
 * Scales a bullet mark to 200 by 200 and hides it 0.15 seconds after it starts.
 */
using UnityEngine;

public class PrefabBulletAnim : MonoBehaviour
{
    private void Awake()
    {
        transform.localScale = new Vector3(200, 200, 1);
    }

    private void Start()
    {
        Invoke("Hide", 0.15f);
    }

    public void Hide()
    {
        gameObject.SetActive(false);
    }
}
