using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swconst;

namespace Ixvovia.Control
{
    /// <summary>
    /// Thin wrapper over the host's user progress bar that counts steps itself.
    /// </summary>
    public class ProgressBar
    {
        private ISldWorks iSwApp;
        private UserProgressBar progressBar;

        private int step;
        private int lowerBound;
        private int upperBound;
        private string title;

        public ProgressBar(ISldWorks iSwApp)
        {
            this.iSwApp = iSwApp;
            this.iSwApp.GetUserProgressBar(out progressBar);
        }

        public void Update()
        {
            // The step is incremented before being sent, so the first update reports 1.
            this.progressBar.UpdateProgress(++this.step);
        }

        public void Start(string title, int lowerBound, int upperBound)
        {
            this.title = title;
            this.lowerBound = lowerBound;
            this.upperBound = upperBound;

            this.progressBar.Start(this.lowerBound, this.upperBound, this.title);
        }

        public void Stop()
        {
            // The counter is cleared so the next Start begins from zero again.
            this.step = 0;
            this.progressBar.End();
        }

        /// <summary>
        /// Clears the stored values only; the host progress bar is left as it is.
        /// </summary>
        public void Reset()
        {
            this.step = 0;
            this.lowerBound = 0;
            this.upperBound = 0;
            this.title = null;
        }
    }//class
}//namespace
