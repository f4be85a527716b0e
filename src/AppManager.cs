using UnityEngine;

public static class AppManager
{
    // Screen sizes in inches, in the order of the "type" config and the boot title sprites.
    private static readonly int[] s_nInches = { 32, 50, 20, 24 };

    public static void Quit()
    {
        Application.Quit();
    }

    public static int ScreenTypeConv(int type)
    {
        return s_nInches[type];
    }
}
