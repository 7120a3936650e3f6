// Stand-in for the CAD host: a short host example. It creates the host API stand-in application,
// loads the add-in class by its type name, calls ConnectToSW, makes a part, and runs the commands
// a user clicks by calling the registered callback strings on the add-in object by name.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using SolidWorks.Interop.sldworks;
using SolidWorks.Interop.swpublished;

namespace HostExample
{
    public class Host
    {
        public const string AddinType = "Dorlario.SwAddin";

        private readonly TextWriter output;
        private int messagesShown;
        private readonly HashSet<Form> answered = new HashSet<Form>();

        /// <summary>Paths the next file dialogs are answered with (several files joined by ';').</summary>
        public Queue<string> FileAnswers { get; } = new Queue<string>();
        /// <summary>Texts of the add-in's own dialogs that were shown (about box and the like).</summary>
        public List<string> DialogTexts { get; } = new List<string>();
        public SldWorks App { get; } = new SldWorks();
        public ISwAddin Addin { get; private set; }
        public PartDocument Part { get; private set; }

        public Host(TextWriter output)
        {
            this.output = output;
            Application.Idle += AnswerDialogs;
        }

        /// <summary>Loads the add-in from the folder of this program, connects it and makes a part.</summary>
        public void Start()
        {
            string folder = Path.GetDirectoryName(typeof(Host).Assembly.Location);
            // This stub loads the assembly by file name from its own folder and the type by name;
            // SOLIDWORKS finds an add-in through its COM registration instead.
            Type type = Assembly.LoadFrom(Path.Combine(folder, "Dorlario.dll")).GetType(AddinType, true);
            Addin = (ISwAddin)Activator.CreateInstance(type);
            // The cookie is fixed at 1 here; SOLIDWORKS gives each add-in its own cookie.
            Addin.ConnectToSW(App, 1);
            Part = App.NewPart();
            // The licence state arrives from the add-in's own timer; give it the time it takes.
            for (int i = 0; i < 80 && CallEnable("EnableControl") == 0; i++)
            {
                Thread.Sleep(100);
            }
        }

        public void Stop()
        {
            if (Addin != null)
            {
                Addin.DisconnectFromSW();
                Addin = null;
            }
        }

        public IEnumerable<CommandItem> Commands
        {
            get { return App.CommandManager.Groups.Values.SelectMany(g => g.Items); }
        }

        /// <summary>Runs one command line; see Program for the list.</summary>
        public void Execute(string line)
        {
            string[] words = line.Trim().Split(new[] { ' ' }, 2);
            string arg = words.Length > 1 ? words[1].Trim() : "";
            string[] args = arg.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            switch (words[0])
            {
                case "commands":
                    foreach (CommandGroupImpl group in App.CommandManager.Groups.Values)
                    {
                        output.WriteLine("group {0}: icons {1}", group.Title, group.LargeIconList != "" && group.SmallIconList != "" ? "embedded" : "missing");
                    }
                    foreach (CommandItem item in Commands)
                    {
                        output.WriteLine("  [{0}] {1} -> {2}", IsEnabled(item) ? "on " : "off", item.Name, item.CallbackFunction);
                    }
                    break;
                case "click":
                    CommandItem command = Commands.FirstOrDefault(c => c.Name == arg || c.CallbackFunction.Replace(" ", "") == arg.Replace(" ", ""));
                    if (command == null) { output.WriteLine("no such command: " + arg); break; }
                    if (!IsEnabled(command)) { output.WriteLine("command is greyed out: " + command.Name); break; }
                    Call(command.CallbackFunction);
                    break;
                case "file": FileAnswers.Enqueue(arg); break;
                case "answer": App.ScriptedMessageResults.Enqueue(int.Parse(arg)); break;
                case "new": Part = App.NewPart(); break;
                case "page": PrintPage(); break;
                case "set": SetControl(int.Parse(args[0]), args.Length > 1 ? arg.Substring(args[0].Length).Trim() : ""); break;
                case "press": ((PmpButton)ShownPage.FindControl(int.Parse(arg))).UserPress(); break;
                case "ok": ShownPage.Close(1); break;
                case "cancel": ShownPage.Close(2); break;
                case "selectface":
                    DecalImpl decal = Part.Decals[int.Parse(args[0]) - 1];
                    double[] p = args.Skip(1).Select(double.Parse).Concat(new double[3]).Take(3).ToArray();
                    Part.UserSelect(decal.Entities[0], p[0], p[1], p[2], true);
                    break;
                case "selectfeature": Part.UserSelect(Part.Features.First(f => f.Name.StartsWith(arg)), 0, 0, 0, true); break;
                case "clear": Part.UserClearSelection(); break;
                default: output.WriteLine("unknown command: " + line); return;
            }
            Print();
        }

        /// <summary>Calls a callback string such as "ControlDispatcher( 0 )" on the add-in by name.</summary>
        public object Call(string callback)
        {
            int open = callback.IndexOf('(');
            string name = open < 0 ? callback.Trim() : callback.Substring(0, open).Trim();
            string inner = open < 0 ? "" : callback.Substring(open + 1, callback.LastIndexOf(')') - open - 1).Trim();
            MethodInfo method = App.AddinCallbacks.GetType().GetMethod(name);
            object[] parameters = method.GetParameters().Length == 0 ? new object[0] : new object[] { inner };
            return method.Invoke(App.AddinCallbacks, parameters);
        }

        private int CallEnable(string method)
        {
            return string.IsNullOrEmpty(method) ? 1 : (int)Call(method);
        }

        public bool IsEnabled(CommandItem item)
        {
            return CallEnable(item.EnableMethod) == 1;
        }

        public PropertyManagerPageImpl ShownPage
        {
            get { return App.PropertyManagerPages.LastOrDefault(p => p.IsShown); }
        }

        private void SetControl(int id, string value)
        {
            PmpControl control = ShownPage.FindControl(id);
            if (control is PmpSlider) ((PmpSlider)control).UserMove(int.Parse(value));
            else if (control is PmpNumberbox) ((PmpNumberbox)control).UserSetValue(double.Parse(value));
            else if (control is PmpCheckbox) ((PmpCheckbox)control).UserSetChecked(bool.Parse(value));
            else if (control is PmpCombobox) ((PmpCombobox)control).UserSelect((short)((PmpCombobox)control).Items.IndexOf(value));
            else if (control is PmpTextbox) ((PmpTextbox)control).UserSetText(value);
        }

        public void PrintPage()
        {
            PropertyManagerPageImpl page = ShownPage;
            if (page == null) { output.WriteLine("no page shown"); return; }
            output.WriteLine("page: " + page.Title);
            foreach (PmpControl c in page.Controls)
            {
                string value = c is PmpSlider ? ((PmpSlider)c).Position.ToString()
                    : c is PmpNumberbox ? ((PmpNumberbox)c).Value.ToString()
                    : c is PmpCheckbox ? ((PmpCheckbox)c).Checked.ToString()
                    : c is PmpCombobox ? ((PmpCombobox)c)[((PmpCombobox)c).CurrentSelection] + " of " + string.Join("|", ((PmpCombobox)c).Items)
                    : c is PmpTextbox ? ((PmpTextbox)c).Text
                    : c is PmpButton ? "(button)" : "";
                output.WriteLine("  {0,3} {1}{2}: {3}", c.Id, c.Group == null ? "" : c.Group.Caption + " / ", c.Caption, value);
            }
        }

        /// <summary>Prints the feature tree, the decals and the messages shown since the last print.</summary>
        public void Print()
        {
            if (Part != null)
            {
                output.WriteLine("feature tree of " + Part.Title + ":");
                int depth = 1;
                foreach (FeatureNode f in Part.Features)
                {
                    if (f.IsEndTag) depth--;
                    output.WriteLine(new string(' ', 2 * depth) + f + (f.Visible ? "" : " (hidden)"));
                    if (f.TypeName == "FtrFolder" && !f.IsEndTag) depth++;
                }
                foreach (DecalImpl d in Part.Decals)
                {
                    output.WriteLine("  decal {0}: {1} {2}x{3} brightness {4} transparency {5} mask {6}", d.DecalID, d.FileName, d.Width, d.Height, d.Brightness, d.Transparency, d.MaskType);
                }
                foreach (CameraImpl camera in Part.Cameras)
                {
                    output.WriteLine("  camera: " + camera.Name);
                }
            }
            for (; messagesShown < App.Messages.Count; messagesShown++)
            {
                output.WriteLine("message: " + App.Messages[messagesShown].Text);
            }
        }

        /// <summary>
        /// Runs inside the modal loop of the add-in's own dialogs: once a new dialog has settled (the
        /// file dialog lists its folder first), a file dialog gets the next queued path (or is
        /// cancelled), another dialog has its text printed and is closed with its OK button.
        /// </summary>
        private void AnswerDialogs(object sender, EventArgs e)
        {
            foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible && answered.Add(f)).ToList())
            {
                System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer();
                timer.Interval = 1000;
                timer.Tick += delegate { timer.Stop(); timer.Dispose(); Answer(form); };
                timer.Start();
            }
        }

        private void Answer(Form form)
        {
            // The file dialog's window is a plain form of the WinForms library itself.
            if (form.GetType().Assembly == typeof(Form).Assembly)
            {
                if (FileAnswers.Count == 0) { form.DialogResult = DialogResult.Cancel; return; }
                string[] paths = FileAnswers.Dequeue().Split(';');
                ComboBox name = AllControls(form).OfType<ComboBox>().First(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown);
                name.Text = paths.Length == 1 ? paths[0] : string.Join(" ", paths.Select(x => "\"" + x + "\""));
                AllControls(form).OfType<Button>().First(b => b.DialogResult == DialogResult.None && b.Text.Length > 0).PerformClick();
            }
            else
            {
                string text = string.Join(" | ", AllControls(form).OfType<Label>().Select(l => l.Text));
                DialogTexts.Add(text);
                output.WriteLine("dialog: " + text);
                ((Button)form.AcceptButton).PerformClick();
            }
        }

        private static IEnumerable<Control> AllControls(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                yield return c;
                foreach (Control child in AllControls(c)) yield return child;
            }
        }
    }
}
