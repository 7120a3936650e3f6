/*
 * Drives the SolidWorks user progress bar: Start sets its range and title, each Update advances it
 * by one, and Stop ends it and rewinds the step count.
 */
using SolidWorks.Interop.sldworks;

namespace Ixvovia.Control
{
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

            iSwApp.GetUserProgressBar(out progressBar);

        }

        public void Update()
        {
            // The step is incremented before it is sent and counts from 0 whatever lowerBound is,
            // so after Start(..., 0, 10) the tenth Update reports 10.
            progressBar.UpdateProgress(++(this.step));
        }

        public void Start(string title, int lowerBound, int upperBound)
        {
            this.title = title;
            this.lowerBound = lowerBound;
            this.upperBound = upperBound;

            progressBar.Start(lowerBound, upperBound, title);
        }

        public void Stop()
        {
            step = 0;
            progressBar.End();
        }

        public void Reset()
        {
            this.step = 0;
            this.lowerBound = 0;
            this.upperBound = 0;
            this.title = null;
        }
    }

}
