using Ixvovia.PropertyPage;

namespace Dorlario.UI.PropertyPages
{
    /// <summary>
    /// Handler of the image properties page: Apply writes the page's values into the decals, and
    /// each slider and its number box follow each other.
    /// </summary>
    public class ImagePropertiesPageHandler : APropertyPageHandler
    {
        private UserInterface ui;

        public ImagePropertiesPageHandler(UserInterface ui)
        {
            this.ui = ui;
        }

        public override void OnButtonPress(int Id)
        {
            // The Apply button is the only button of this page.
            ui.UpdateImageProperties(ui.ImagePropertiesPage.ControlsValue);
        }

        /// <summary>
        /// The box whose slider now stands at the new value, and whose number box differs, is the
        /// one that moved.
        /// </summary>
        public override void OnSliderPositionChanged(int Id, double Value)
        {
            foreach (ImagePropertiesPageGroupBox box in new[] { ui.ImagePropertiesPage.LuminosityBox, ui.ImagePropertiesPage.TransparencyBox })
            {
                if (box.Slider.Position == (int)Value && box.Numberbox.Value != Value)
                {
                    box.Numberbox.Value = Value;
                }
            }
        }

        public override void OnNumberboxChanged(int Id, double Value)
        {
            foreach (ImagePropertiesPageGroupBox box in new[] { ui.ImagePropertiesPage.LuminosityBox, ui.ImagePropertiesPage.TransparencyBox })
            {
                if (box.Numberbox.Value == Value && box.Slider.Position != (int)Value)
                {
                    box.Slider.Position = (int)Value;
                }
            }
        }
    }
}
