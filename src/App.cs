using System.Windows;

namespace SLPegSolitaire
{
    /// <summary>
    /// The application: its start shows a 700 x 700 board, English when the page's initParams say
    /// DefaultEnglish=true.
    /// </summary>
    public class App : Application
    {
        public App()
        {
            Startup += Application_Startup;
        }

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            var board = new PegBoard { Width = 700, Height = 700 };
            string defaultEnglish;
            if (e.InitParams.TryGetValue("DefaultEnglish", out defaultEnglish))
            {
                board.DefaultEnglish = bool.Parse(defaultEnglish);
            }
            RootVisual = board;
        }
    }
}
