using DevComponents.DotNetBar;

namespace DocComments
{
    /// <summary>
    /// Stands for balloon.Show(balloonFocus).
    /// </summary>
    internal static class SingletonHolder005
    {
        public static void Invoke(Balloon balloon, bool balloonFocus)
        {
            balloon.Show(balloonFocus);
        }
    }
}
