// Stand-in for MyDBTools.DBBaseTool (MyDBTools.dll, not served): WriteToFile appends a time-stamped text to
// DBTools.log in the application's base folder.
using System;
using System.IO;

namespace MyDBTools
{
    public static class DBBaseTool
    {
        public static void WriteToFile(string pText)
        {
            string path = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "DBTools.log");
            File.AppendAllText(path, DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss") + Environment.NewLine + pText + Environment.NewLine);
        }
    }
}
