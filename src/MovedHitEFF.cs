using System.Collections;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The HIT / MISS text that rises from a shot and then hides.
/// </summary>
public class MovedHitEFF : MonoBehaviour
{
    private const float fRiseSpeed = 200f;   // canvas units per second
    private const float fShowTime = 0.5f;     // seconds

    private Text m_text;
    private Coroutine m_coMove;

    public void StartA()
    {
        m_text = GetComponent<Text>();
        gameObject.SetActive(false);
    }

    /// <summary>
    /// x and y are the shot's screen point; the text only shows while a round runs.
    /// </summary>
    public void StartMovingText(float x, float y, bool bIsHit, bool bIsRound)
    {
        if (!bIsRound)
            return;

        m_text.text = bIsHit ? "HIT" : "MISS";
        m_text.color = Game01DataUtil.HexToColor(bIsHit ? Game01DataUtil.TextColor[1] : Game01DataUtil.TextColor[7]);
        transform.localPosition = new Vector3(x - Screen.width / 2, y - Screen.height / 2, 0);
        gameObject.SetActive(true);

        if (m_coMove != null)
            StopCoroutine(m_coMove);
        m_coMove = StartCoroutine(CoMove());
    }

    private IEnumerator CoMove()
    {
        float fTime = 0;
        while (fTime < fShowTime)
        {
            yield return null;
            fTime += Time.deltaTime;
            transform.localPosition += new Vector3(0, fRiseSpeed * Time.deltaTime, 0);
        }
        gameObject.SetActive(false);
    }
}
