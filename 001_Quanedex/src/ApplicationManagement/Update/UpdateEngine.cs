using System;
using System.Collections.Specialized;
using System.IO;
using System.Threading.Tasks;
using System.Threading;

namespace Quanedex.ApplicationManagement.Update
{
    public abstract class UpdateEngine : BaseEngine
    {
        /// <summary>
        /// Target-Version of the update process
        /// </summary>
        public string TargetVersion { get; }

        protected UpdateEngine(string rootPath, RequestFlags flags, string targetVersion) : base(rootPath, flags)
        {
            TargetVersion = targetVersion;
        }

        /// <summary>
        /// Installiert eine Datei im angegebenen Zielpfad, falls noch keine Datei beim Ziel liegt, oder sie sich vom Original unterscheidet.
        /// Zieldateien, die exakt mit der Datei überein stimmen, werden nicht erneut geschrieben.
        /// </summary>
        /// <param name="path">Der Pfad, unter dem die Datei geschrieben werden soll.</param>
        /// <param name="dataStream">Ein Stream für den Zugriff auf die Datei.</param>
        public abstract Task InstallAsync(string path, Stream dataStream, CancellationToken ct = default);

        /// <summary>
        /// Versteckt eine Datei, so dass sie von der Anwendung nicht mehr verwendet und bei Änderungen aktualisiert wird.
        /// Wird diese Package-Version in diese nicht wieder eingebunden, so geht der Inhalt verloren.
        /// </summary>
        /// <param name="path">Der Pfad, unter dem die Datei versteckt werden soll.</param>
        public abstract void Delete(string path);

        /// <summary>
        /// Macht alle bisher installierten Änderungen wieder Rückgängig. Bereits Dateien, welche im Vorgang gehidden bereits vollständig gelöscht.
        /// </summary>
        public abstract void Rollback();

        /// <summary>
        /// Finalisiert eine alle Änderungen am Objekt
        /// </summary>
        public abstract void Commit();

        /// <inheritdoc />
        public virtual Task ExecuteBeforeCommandAsync(string path, string arguments, bool failSilently, IProgress<string> progress, CancellationToken ct = default)
            => Task.Run(() => ExecuteCommandAsync(path, arguments, failSilently, progress, ct), ct);

        /// <inheritdoc />
        public virtual Task ExecuteAfterCommandAsync(string path, string arguments, bool failSilently, IProgress<string> progress, CancellationToken ct = default)
            => Task.Run(() => ExecuteCommandAsync(path, arguments, failSilently, progress, ct), ct);

        protected override void SetupCommandEnvironment(StringDictionary env)
        {
            base.SetupCommandEnvironment(env);
            env.Add("DLVERCTL_TARGETVERSION", TargetVersion);
        }
    }
}
