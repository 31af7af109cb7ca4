/*
 * Local notification contract: a maximum active count, a permission check, and closing.
 */
namespace PRIDALIN.ArenaStars
{
	public interface ITinyLocalNotifHandler
	{
		int GetMaxActiveNotification();
		bool AreNotificationsAllowed();
		void SetClosingNotifications();
	}
}
