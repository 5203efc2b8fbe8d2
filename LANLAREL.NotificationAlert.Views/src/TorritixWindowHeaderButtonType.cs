/*
 * Declares an enum of three window header button types.
 */
namespace LANLAREL.NotificationAlert.Views
{
    public enum TorritixWindowHeaderButtonType
    {
        /// <summary>
        /// Being zero, Custom is the default for unset fields.
        /// </summary>
        Custom,
        Blue,
        Light,
    }
}
