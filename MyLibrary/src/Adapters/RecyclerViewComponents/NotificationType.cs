namespace MyLibrary.Droid.Source.Adapters
{
    /// <summary>
    /// View types of the notification list besides the plain notice, whose renderer takes type 1.
    /// </summary>
    public enum NotificationType
    {
        Header = 0,
        Tappable = 2
    }
}
