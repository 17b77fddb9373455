/*
 * Describes one launcher entry: the constructor requires its name, target path and program ID,
 * while arguments, icon data, company, description, app user model ID and file type associations
 * are optional and may stay null.
 */
using System.Collections.Generic;

namespace Quanedex.ApplicationManagement.Feed
{
	public class LauncherType
	{
		public LauncherType(string name, string path, string programId)
		{
			Name = name;
			Path = path;
			ProgramId = programId;
		}

		public List<FileTypeAssociationType>? FileTypeAssociations { get; set; }
		public string Name { get; set; }
		public string Path { get; set; }
		public string ProgramId { get; set; }
		public string? Arguments { get; set; }
		public string? Company { get; set; }
		public string? Description { get; set; }
		public string? IconPath { get; set; }
		public int? IconIndex { get; set; }
		public string? IconImagePath { get; set; }
		public string? AppUserModelId { get; set; }
	}
}
