public static class MHSceneManager
{
    /// <summary>
    /// SHOOT is the only scene type, with the value 0.
    /// </summary>
    public enum SCENE_TYPE
    {
        SHOOT
    }
}
