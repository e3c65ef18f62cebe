/*
 * Declares a plugin contract that returns a WPF icon, a name string and a list of integers.
 */
using System.Collections.Generic;
using System.Windows.Media;

namespace MyLibraryPlugin
{
    public interface IBasePlugin
    {
        ImageSource GetIcon();
        string GetName();
        List<int> GetPermission();
    }
}
