// Working replacement for the EasyStorage library, which no package serves: a save device that
// keeps each container as a folder and each file as a file under a root folder.
using System;
using System.IO;

namespace EasyStorage
{
    /// <summary>
    /// Reads or writes one file through the stream it is handed.
    /// </summary>
    public delegate void FileAction(Stream stream);

    /// <summary>
    /// A device that saves and loads files in named containers.
    /// </summary>
    public interface IAsyncSaveDevice
    {
        bool IsReady { get; }

        void Save(string containerName, string fileName, FileAction saveAction);

        void Load(string containerName, string fileName, FileAction loadAction);
    }

    /// <summary>
    /// Saves under RootFolder: the folder it is given, else the BADGOLF_SAVE_FOLDER environment
    /// setting, else the user's local application data folder.
    /// </summary>
    public class FolderSaveDevice : IAsyncSaveDevice
    {
        public string RootFolder { get; private set; }

        public FolderSaveDevice()
            : this(Environment.GetEnvironmentVariable("BADGOLF_SAVE_FOLDER") ??
                   Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BadGolfSaves"))
        {
        }

        public FolderSaveDevice(string rootFolder)
        {
            RootFolder = rootFolder;
        }

        public bool IsReady
        {
            get { return true; }
        }

        public void Save(string containerName, string fileName, FileAction saveAction)
        {
            string folder = Path.Combine(RootFolder, containerName);
            Directory.CreateDirectory(folder);
            using (FileStream stream = File.Create(Path.Combine(folder, fileName)))
            {
                saveAction(stream);
            }
        }

        /// <summary>
        /// A file that does not exist calls nothing.
        /// </summary>
        public void Load(string containerName, string fileName, FileAction loadAction)
        {
            string path = Path.Combine(RootFolder, containerName, fileName);
            if (!File.Exists(path))
            {
                return;
            }
            using (FileStream stream = File.OpenRead(path))
            {
                loadAction(stream);
            }
        }
    }
}
