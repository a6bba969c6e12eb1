public static class FileUtils
{
	/// <summary>
	/// The name with each character that is not allowed in file names (on any common system) replaced by '_'.
	/// </summary>
	public static string GetSafeFileName(string name)
	{
		foreach (char c in "\\/:*?\"<>|\n\r\t")
		{
			name = name.Replace(c, '_');
		}
		return name;
	}
}
