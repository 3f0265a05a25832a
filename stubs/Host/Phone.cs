// Stand-in for the phone's screen and finger: it starts the real App on the platform stand-ins,
// prints the current page and its alert, and taps, answers and goes back as the user asks.
using System.Collections.Generic;
using System.Linq;
using System.IO;
using System.Text;
using GamePuzzleTiles;
using Xamarin.Forms;
using Xamarin.Forms.Internals;

namespace Host
{
    /// <summary>
    /// Drives the app as a text screen. Show walks the current page's logical tree and numbers each
    /// Button and ImageButton into Controls, so a typed number means the list of the last Show.
    /// Unlike a real device, an alert is not drawn as a dialog: it only stays in Alert, and while
    /// it is set every tap is refused until Answer clears it.
    /// </summary>
    public class Phone
    {
        public AlertArguments Alert;
        public readonly List<VisualElement> Controls = new List<VisualElement>();

        public Phone()
        {
            Device.PlatformServices = new PlatformServices();
            DependencyService.Register<ISystemResourcesProvider, SystemResources>();
            DependencyService.Register<IAdInterstitial, AdInterstitial>();
            MessagingCenter.Subscribe<Page, AlertArguments>(this, Page.AlertSignalName, (page, alert) => Alert = alert);
            new App();
            Shown();
        }

        public NavigationPage Navigation => (NavigationPage)Application.Current.MainPage;

        // A renderer enables the page it shows; only then do its alerts arrive.
        private Page Shown()
        {
            ((IVisualElementController)Navigation.CurrentPage).IsPlatformEnabled = true;
            return Navigation.CurrentPage;
        }

        // Why a tap would not reach the control, or null when it does.
        public string Blocked(VisualElement control)
        {
            for (Element e = control; e != null; e = e.Parent)
                if (e is VisualElement v && !v.IsVisible)
                    return "hidden";
                else if (e is VisualElement w && !w.IsEnabled)
                    return "disabled";
            return Alert != null ? "an alert is open" : null;
        }

        public bool Tap(VisualElement control)
        {
            if (Blocked(control) != null)
                return false;
            ((IButtonController)control).SendClicked();
            Shown();
            return true;
        }

        public void Answer(string button)
        {
            var alert = Alert;
            Alert = null;
            alert.SetResult(button == alert.Accept);
        }

        public void Back()
        {
            Navigation.PopAsync();
            Shown();
        }

        // One line of input: a control's number, an alert's button, or "back".
        public string Input(string line)
        {
            if (Alert != null && (line == Alert.Accept || line == Alert.Cancel))
                Answer(line);
            else if (line == "back" && Alert == null)
                Back();
            else if (int.TryParse(line, out int n) && n >= 1 && n <= Controls.Count)
            {
                if (!Tap(Controls[n - 1]))
                    return "The tap does not reach [" + n + "]: " + Blocked(Controls[n - 1]) + ".\n" + Show();
            }
            else
                return "Type a control's number" + (Alert != null ? ", or an alert's button" : ", or back") + ".\n" + Show();
            return Show();
        }

        public string Show()
        {
            var screen = new StringBuilder();
            Page page = Shown();
            Controls.Clear();
            screen.AppendLine("== " + page.Title + (Navigation.StackDepth > 1 ? "   (back)" : ""));
            Draw(page, screen);
            if (Alert != null)
                screen.AppendLine("!! " + Alert.Title + ": " + Alert.Message + "   [" +
                    string.Join("] [", new[] { Alert.Accept, Alert.Cancel }.Where(b => b != null)) + "]");
            return screen.ToString();
        }

        private void Draw(Element element, StringBuilder screen)
        {
            string blocked = element is VisualElement v ? Blocked(v) : null;
            string mark = blocked != null ? "   (" + blocked + ")" : "";
            if (element is Label label)
                screen.AppendLine("Label: " + label.Text);
            else if (element is AdBanner)
                screen.AppendLine("(ad banner placeholder)");
            else if (element is Button button)
            {
                Controls.Add(button);
                screen.AppendLine("[" + Controls.Count + "] Button: " + button.Text + mark);
            }
            else if (element is ImageButton image)
            {
                Controls.Add(image);
                string picture = image.Source is UriImageSource uri ? Path.GetFileName(uri.Uri.LocalPath) : "";
                screen.AppendLine("[" + Controls.Count + "] ImageButton: " + image.CommandParameter + "  " + picture + mark);
            }
            foreach (Element child in ((IElementController)element).LogicalChildren)
                Draw(child, screen);
        }
    }
}
