/// <summary>
/// Where the round's timer box stands: at the top of the screen or at the bottom.
/// </summary>
public class BoxTimer : Singleton<BoxTimer>
{
    private bool m_bIsUpView;

    public bool IsUpView()
    {
        return m_bIsUpView;
    }

    public void SetUpView(bool bIsUpView)
    {
        m_bIsUpView = bIsUpView;
    }
}
