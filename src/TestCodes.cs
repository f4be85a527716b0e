using UnityEngine;
using UnityEngine.UI;

public class TestCodes : MonoBehaviour
{
    private Image image;
    private float fill;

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
        if (fill > 1)
        {
            fill = 0;
        }
        else
        {
            fill += Time.deltaTime;
        }

        image.fillAmount = fill;
    }
}
