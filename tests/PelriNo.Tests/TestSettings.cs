using System.Collections.Generic;
using System.Windows.Forms;
using DevExpress.ExpressApp.Win.Core;
using Xunit;

// The program keeps one running application's state in statics (the security system, GlobalData,
// the default data layer, the image loader), as a desktop program does: tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace PelriNo.Tests
{
    /// <summary>Answers the program's message boxes without showing them: keeps each message and gives the answer a test sets.</summary>
    public class AnsweringMessaging : Messaging
    {
        public static readonly AnsweringMessaging Instance = new AnsweringMessaging();
        public DialogResult Answer = DialogResult.Yes;
        public readonly List<string> Messages = new List<string>();

        public override DialogResult Show(string caption, string message) { Messages.Add(message); return DialogResult.OK; }

        public override DialogResult Show(string message, string caption, MessageBoxButtons buttons, MessageBoxIcon icon) { Messages.Add(message); return Answer; }

        /// <summary>Also points the desktop folder, where Mono's file dialogs start and which they require, at one that exists.</summary>
        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Install()
        {
            DefaultMessaging = Instance;
            if (!System.IO.Directory.Exists(System.Environment.GetFolderPath(System.Environment.SpecialFolder.Desktop)))
                System.Environment.SetEnvironmentVariable("XDG_DESKTOP_DIR", System.IO.Path.GetTempPath());
        }
    }
}

namespace System.Runtime.CompilerServices
{
    /// <summary>Runs a method when the test assembly loads (the attribute .NET Framework lacks).</summary>
    [AttributeUsage(AttributeTargets.Method)]
    internal sealed class ModuleInitializerAttribute : Attribute { }
}
