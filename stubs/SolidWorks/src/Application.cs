// Stand-in for the CAD host's API: the application object, messages, progress bar and build numbers.
using System;
using System.Collections.Generic;
using System.Linq;
using SolidWorks.Interop.swconst;

namespace SolidWorks.Interop.sldworks
{
    public class SldWorks : ISldWorks
    {
        public class Message
        {
            public string Text;
            public int Icon;
            public int Buttons;
            public int Result;
        }

        private PartDocument activeDoc;
        private int partCounter;

        #region Host-side state
        public List<PartDocument> Documents { get; } = new List<PartDocument>();
        public List<Message> Messages { get; } = new List<Message>();
        /// <summary>Answers given to the next SendMsgToUser2 calls (swMessageBoxResult_e values); empty means first button.</summary>
        public Queue<int> ScriptedMessageResults { get; } = new Queue<int>();
        public ProgressBarImpl ProgressBar { get; } = new ProgressBarImpl();
        public CommandManagerImpl CommandManager { get; private set; }
        public List<PropertyManagerPageImpl> PropertyManagerPages { get; } = new List<PropertyManagerPageImpl>();
        public object AddinCallbacks { get; private set; }
        public int AddinCookie { get; private set; }
        public int AddinModuleHandle { get; private set; }
        public string RevisionNumber { get; set; } = "2021_SP05";
        public string BuildNumber { get; set; } = "d210101.001";
        public string CustomBuildNumber { get; set; } = "";

        public event DSldWorksEvents_ActiveModelDocChangeNotifyEventHandler ActiveModelDocChangeNotify;
        public event DSldWorksEvents_DocumentLoadNotify2EventHandler DocumentLoadNotify2;
        public event DSldWorksEvents_FileNewNotify2EventHandler FileNewNotify2;

        /// <summary>Host side: create a new part (origin, three planes, surface body folder, one view), make it active, raise FileNewNotify2.</summary>
        public PartDocument NewPart()
        {
            partCounter++;
            var doc = new PartDocument(this, "Part" + partCounter, "");
            Documents.Add(doc);
            activeDoc = doc;
            var h = FileNewNotify2;
            if (h != null) h(doc, (int)swDocumentTypes_e.swDocPART, "Part.prtdot");
            RaiseActiveDocChange();
            return doc;
        }

        /// <summary>Host side: open an existing part by path (empty model), make it active, raise DocumentLoadNotify2.</summary>
        public PartDocument OpenPart(string path)
        {
            var doc = new PartDocument(this, System.IO.Path.GetFileName(path), path);
            Documents.Add(doc);
            activeDoc = doc;
            var h = DocumentLoadNotify2;
            if (h != null) h(doc.Title, path);
            RaiseActiveDocChange();
            return doc;
        }

        /// <summary>Host side: switch the active document; raises ActiveModelDocChangeNotify.</summary>
        public void ActivateDocument(PartDocument doc)
        {
            if (doc != null && !Documents.Contains(doc)) throw new ArgumentException("unknown document");
            activeDoc = doc;
            RaiseActiveDocChange();
        }

        /// <summary>Host side: close a document; raises its views' DestroyNotify2 and its DestroyNotify.</summary>
        public void CloseDocument(PartDocument doc)
        {
            if (!Documents.Contains(doc)) return;
            foreach (var v in doc.Views.ToList()) v.RaiseDestroy((int)swDestroyNotifyType_e.swDestroyNotifyDestroy);
            doc.RaiseDestroy();
            doc.IsClosed = true;
            Documents.Remove(doc);
            if (activeDoc == doc)
            {
                activeDoc = Documents.LastOrDefault();
                RaiseActiveDocChange();
            }
        }

        public int RaiseActiveDocChange() { var h = ActiveModelDocChangeNotify; return h == null ? 0 : h(); }
        #endregion

        #region ISldWorks
        public object ActiveDoc { get { return activeDoc; } }

        public int SendMsgToUser2(string message, int icon, int buttons)
        {
            int result = ScriptedMessageResults.Count > 0 ? ScriptedMessageResults.Dequeue() : FirstButton(buttons);
            Messages.Add(new Message { Text = message, Icon = icon, Buttons = buttons, Result = result });
            return result;
        }

        private static int FirstButton(int buttons)
        {
            switch ((swMessageBoxBtn_e)buttons)
            {
                case swMessageBoxBtn_e.swMbAbortRetryIgnore: return (int)swMessageBoxResult_e.swMbHitAbort;
                case swMessageBoxBtn_e.swMbRetryCancel: return (int)swMessageBoxResult_e.swMbHitRetry;
                case swMessageBoxBtn_e.swMbYesNo:
                case swMessageBoxBtn_e.swMbYesNoCancel: return (int)swMessageBoxResult_e.swMbHitYes;
                default: return (int)swMessageBoxResult_e.swMbHitOk;
            }
        }

        public bool GetUserProgressBar(out UserProgressBar progressBar) { progressBar = ProgressBar; return true; }

        /// <summary>
        /// The three values are whatever the properties hold, fixed strings by default, rather than
        /// the build of an installed host.
        /// </summary>
        public void GetBuildNumbers2(out string revisionNumber, out string buildNumber, out string customBuildNumber)
        {
            revisionNumber = RevisionNumber;
            buildNumber = BuildNumber;
            customBuildNumber = CustomBuildNumber;
        }

        /// <summary>
        /// Unlike the real host, which shows a modal message box and waits for the user, nothing is
        /// displayed here: the call only records the message and returns the scripted or
        /// first-button answer.
        /// </summary>
        public ICommandManager GetCommandManager(int cookie)
        {
            if (CommandManager == null || CommandManager.Cookie != cookie) CommandManager = new CommandManagerImpl(cookie);
            return CommandManager;
        }

        /// <summary>
        /// The page is always created and errors is always 0 here, whereas the real host can fail
        /// and report an error code.
        /// </summary>
        public object CreatePropertyManagerPage(string title, int options, object handler, ref int errors)
        {
            var page = new PropertyManagerPageImpl(title, options, handler);
            PropertyManagerPages.Add(page);
            errors = 0;
            return page;
        }

        /// <summary>
        /// Only stores the three values and returns true. Nothing here ever calls into the
        /// callbacks object, so the callback and enable method names given to command items are
        /// never invoked.
        /// </summary>
        public bool SetAddinCallbackInfo2(int moduleHandle, object callbacks, int cookie)
        {
            AddinModuleHandle = moduleHandle;
            AddinCallbacks = callbacks;
            AddinCookie = cookie;
            return true;
        }

        public object GetFirstDocument() { return Documents.Count > 0 ? Documents[0] : null; }
        #endregion
    }

    public class ProgressBarImpl : UserProgressBar
    {
        public bool IsRunning { get; private set; }
        public int LowerBound { get; private set; }
        public int UpperBound { get; private set; }
        public int Position { get; private set; }
        public string Title { get; private set; }
        public int StartCount { get; private set; }
        public int EndCount { get; private set; }

        public bool Start(int lowerBound, int upperBound, string title)
        {
            LowerBound = lowerBound; UpperBound = upperBound; Title = title; Position = lowerBound;
            IsRunning = true; StartCount++;
            return true;
        }

        public bool UpdateProgress(int position) { if (!IsRunning) return false; Position = position; return true; }
        public bool UpdateTitle(string title) { Title = title; return IsRunning; }
        public bool End() { bool was = IsRunning; IsRunning = false; EndCount++; return was; }
    }
}

namespace SolidWorksTools.File
{
    /// <summary>Writes embedded bitmaps to temporary files; Dispose deletes them.</summary>
    public class BitmapHandler : System.IDisposable
    {
        private readonly System.Collections.Generic.List<string> files = new System.Collections.Generic.List<string>();
        public System.Collections.Generic.IReadOnlyList<string> Files { get { return files; } }

        public string CreateFileFromResourceBitmap(string resourceName, System.Reflection.Assembly assembly)
        {
            if (assembly == null) return "";
            using (var s = assembly.GetManifestResourceStream(resourceName))
            {
                if (s == null) return "";
                string path = System.IO.Path.Combine(System.IO.Path.GetTempPath(), System.Guid.NewGuid().ToString("N") + "_" + resourceName);
                using (var f = System.IO.File.Create(path)) s.CopyTo(f);
                files.Add(path);
                return path;
            }
        }

        public void Dispose()
        {
            foreach (var f in files)
            {
                try { if (System.IO.File.Exists(f)) System.IO.File.Delete(f); } catch (System.IO.IOException) { } catch (System.UnauthorizedAccessException) { }
            }
            files.Clear();
        }
    }
}
