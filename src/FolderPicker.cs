using System;
using System.IO;

public static class FolderPicker
{
    /// <summary>
    /// Asks for the bundle folder in the shell's folder dialog; the path ends with a separator.
    /// </summary>
    public static string GetPath()
    {
        OpenDialogDir dialog = new OpenDialogDir();
        dialog.pszDisplayName = new string('\0', 260);
        dialog.lpszTitle = "Choose the asset bundle folder";
        IntPtr pidl = DllOpenFileDialog.SHBrowseForFolder(dialog);
        char[] path = new char[260];
        DllOpenFileDialog.SHGetPathFromIDList(pidl, path);
        string chosen = new string(path);
        return chosen.Substring(0, chosen.IndexOf('\0')) + Path.DirectorySeparatorChar;
    }
}
