namespace Innovative.MyLibrary.Domain.Model.Services
{
    /// <summary>
    /// Level of a notification. The app names it, but nothing gives or reads a level yet.
    /// </summary>
    public enum NotificationLevel
    {
    }
}
