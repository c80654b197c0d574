// Stand-in of the CAD host's managed API (an open drawing: database, editor, lock, command queue, system variables): only the members the plug-in calls.
using System;
using System.Collections;
using System.Collections.Generic;
using Autodesk.AutoCAD.DatabaseServices;
using Autodesk.AutoCAD.EditorInput;

namespace Autodesk.AutoCAD.ApplicationServices
{
    /// <summary>A drawing open in the host, with its own command line (Editor).</summary>
    public partial class Document
    {
        private readonly Dictionary<string, object> systemVariables = new Dictionary<string, object>(StringComparer.OrdinalIgnoreCase);

        // Documents are opened through DocumentCollection.Open.
        internal Document(Database database)
        {
            Database = database;
            Editor = new Editor(this);
            systemVariables["DBMOD"] = 0;
            systemVariables["CLAYER"] = "0";
            systemVariables["CVPORT"] = 2;
        }

        public Database Database { get; }
        public Editor Editor { get; }
        public TransactionManager TransactionManager => Database.TransactionManager;

        /// <summary>Data a plug-in keeps with the open drawing (not saved with it).</summary>
        public Hashtable UserData { get; } = new Hashtable();

        // for the stand-in: the command Host.exe is running in this drawing, null between commands.
        public string RunningCommand { get; set; }

        /// <summary>The drawing's full file name.</summary>
        public string Name => Database.Filename;

        /// <summary>
        /// for the stand-in: command text that SendStringToExecute queued; Host.exe runs it after the current command,
        /// and a test may read it.
        /// </summary>
        public Queue<string> PendingCommands { get; } = new Queue<string>();

        /// <summary>Locks the drawing for changes from outside a command; the host here runs one thing at a time.</summary>
        public DocumentLock LockDocument()
        {
            return new DocumentLock();
        }

        /// <summary>Queues command text to run once the current command has ended.</summary>
        public void SendStringToExecute(string command, bool activate, bool wrapUpInactiveDoc, bool echoCommand)
        {
            PendingCommands.Enqueue(command);
        }

        /// <summary>Saves the drawing under the given name and closes it.</summary>
        public void CloseAndSave(string fileName)
        {
            Database.Save(fileName);
            systemVariables["DBMOD"] = 0;
            Application.DocumentManager.Close(this);
        }

        internal object GetSystemVariable(string name)
        {
            if (string.Equals(name, "VIEWSIZE", StringComparison.OrdinalIgnoreCase))
                return Editor.ViewHeight;
            if (systemVariables.TryGetValue(name, out var value))
                return value;
            throw new ArgumentException("Unknown system variable: " + name, nameof(name));
        }

        internal void SetSystemVariable(string name, object value)
        {
            if (string.Equals(name, "VIEWSIZE", StringComparison.OrdinalIgnoreCase))
                throw new ArgumentException("VIEWSIZE is read-only.", nameof(name));
            systemVariables[name] = value;
        }

        // for the stand-in: Host.exe calls this when it has written the drawing.
        public void MarkSaved()
        {
            systemVariables["DBMOD"] = 0;
        }
    }

    /// <summary>Held while a command changes a drawing from outside its own command context.</summary>
    public sealed partial class DocumentLock : IDisposable
    {
        internal DocumentLock() { }

        public void Dispose() { }
    }
}
