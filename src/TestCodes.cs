using UnityEngine;
using UnityEngine.UI;

public class TestCodes : MonoBehaviour
{
    private Image image;
    private float max;

    // Start is called before the first frame update
    void Start()
    {
        image = GetComponent<Image>();
        image.fillAmount = 0;
    }

    // Update is called once per frame
    void Update()
    {
        // Fills the image from 0 to just over 1 and then starts again, about once per second.
        if (max > 1)
        {
            max = 0;
        }
        else
        {
            max += Time.deltaTime;
        }

        image.fillAmount = max;
    }
}
