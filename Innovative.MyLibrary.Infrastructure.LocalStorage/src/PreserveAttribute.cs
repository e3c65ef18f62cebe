/*
 * Empty marker attribute, applied to LinkerPreserve, with no members.
 */
using System;
namespace Innovative.MyLibrary.Infrastructure.LocalStorage
{
    public class PreserveAttribute : System.Attribute
    {
	    public PreserveAttribute()
	    {
	    }
	}
}
