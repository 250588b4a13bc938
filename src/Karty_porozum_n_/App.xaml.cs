/*
 * Keeps the app-wide list of packages. At startup, a package file given on the command line is
 * copied into the packages folder under its MD5 hash. A worker thread then moves packages over
 * from the older folder and reads each package's info.xml. It adds that info to balickyinfo and
 * the file path to balicky, so index i names the same package in both lists. The scan ends by
 * setting finishedb and raising finished, and reload runs it again on a new thread.
 */
using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Windows;
using Ionic.Zip;
using System.Threading;

namespace Karty_porozumění
{
    /// <summary>
    /// Interakční logika pro App.xaml
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// A collection whose change notifications can be raised from a worker thread. Each handler
        /// whose target is a DispatcherObject owned by another thread is run through that object's
        /// dispatcher; other handlers are called directly.
        /// </summary>
        public class ObservableCollectionEx<t> : System.Collections.ObjectModel.ObservableCollection<t>
        {
            /// Occurs when the collection changes, either by adding or removing an item.
            // overrides inherited CollectionChanged event
            public override event System.Collections.Specialized.NotifyCollectionChangedEventHandler CollectionChanged;

            public ObservableCollectionEx(IEnumerable<t> collection) : base(collection) { }

            public ObservableCollectionEx(List<t> collection) : base(collection) { }

            /// <summary>
            /// Raises the <see cref="ObservableCollection{T}.CollectionChanged"/> event with the provided arguments.
            /// </summary>
            /// <param name="e">Arguments of the event being raised.</param>
            protected override void OnCollectionChanged(System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
            {
                using (BlockReentrancy())
                {
                    var eh = CollectionChanged;
                    if (eh != null)
                    {
                        foreach (var item in eh.GetInvocationList())
                        {
                            var nh = (System.Collections.Specialized.NotifyCollectionChangedEventHandler)item;
                            var dispObj = nh.Target as System.Windows.Threading.DispatcherObject;

                            if (dispObj != null && !dispObj.CheckAccess())
                                dispObj.Dispatcher.Invoke(System.Windows.Threading.DispatcherPriority.DataBind,
                                                          nh, this, e);
                            else
                                nh(this, e);
                        }
                    }
                }
            }
        }

        public static ObservableCollectionEx<info> balickyinfo = new ObservableCollectionEx<info>(new List<info>());
        /// <summary>
        /// A Thread can be started only once, which is why reload creates a new one instead of
        /// reusing this field.
        /// </summary>
        Thread thr = new Thread(LoadPackages);
        public static List<string> balicky = new List<string>();
        public static string dir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData)+@"\Knihovna harmonie\";
        /// <summary>
        /// Index of the chosen package in balickyinfo and balicky; -1 until one is picked.
        /// </summary>
        public static int indexbalicku = -1;
        public static int cards = -1;
        /// <summary>
        /// Set before finished is raised and cleared by reload, so pages loaded later can check it
        /// instead of waiting for the event.
        /// </summary>
        public static bool finishedb = false;
        
        public static void LoadPackages()
        {
            balicky.Clear();
            balickyinfo.Clear();
            string olddir = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + @"\Karty porozumění\";
            if (!Directory.Exists(App.dir + @"packages"))
            {
                Directory.CreateDirectory(App.dir + @"packages");
            }
            // Packages left in the older folder are moved, not copied, so each is found once and
            // only in the new folder.
            if (Directory.Exists(olddir + @"packages"))
            {
                
                DirectoryInfo d = new DirectoryInfo(olddir+@"packages");
                foreach (var file in d.GetFiles().Where(s=>s.Name.EndsWith(".eva")))
                {
                    file.MoveTo(App.dir + @"packages\"+file.Name);
                }
                }
            
            DirectoryInfo di = new DirectoryInfo(App.dir + @"packages");
            foreach (var file in di.GetFiles().Where(s => s.Name.EndsWith(".eva")))
            {
                // Only info.xml is extracted, and always to the same path in App.dir, so each
                // package's copy must be read and deleted before the next package is extracted.
                using (ZipFile z = new ZipFile(file.FullName))
                {
                    z.Password = "<package-password>";
                    z.ExtractSelectedEntries(@"name = info.xml", "", App.dir);
                }
                // The read, the deserialization and both Adds run on the UI thread. Invoke blocks
                // until they finish, so the file still exists when it is read, and the Delete
                // below comes after.
                Current.Dispatcher.Invoke(() =>
                {
                    info inf=SerializeHelper.DeserializeXML<info>(File.ReadAllText(App.dir + @"info.xml"));
                    balickyinfo.Add(inf);
                    balicky.Add(file.FullName);
                });
                File.Delete(App.dir + @"info.xml");
            }
            finishedb = true;
            // This is raised on the loader thread, so handlers must marshal to the UI themselves.
            // It is not null here, because Application_Startup subscribes App_finished before
            // starting the thread.
            finished(null,null);
        }

        private static void App_finished(object sender, EventArgs e)
        {
            
        }

        public static event EventHandler finished;

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            finished += App_finished;
            // Argument 0 is the program path, so a second argument is a package file handed to the
            // program.
            if (Environment.GetCommandLineArgs().Length > 1)
            {
                FileInfo file = new FileInfo(Environment.GetCommandLineArgs()[1]);
                // Because the copy is named by its content hash, opening the same file again finds
                // the existing copy and skips it.
                string hash = Md5Helper.ComputeHash(file.FullName);
                Directory.CreateDirectory(App.dir + @"packages");
                if (!File.Exists(App.dir + @"packages\" + hash + ".eva"))
                {
                    File.Copy(file.FullName, App.dir + @"packages\" + hash + ".eva");
                }
                    
            }
            // Started after the copy, so the new package is included in the first scan.
            thr.Start();
        }

        public static void reload()
        {
            finishedb = false;
            Thread thr = new Thread(LoadPackages);
            thr.Start();
        }
    }
}
