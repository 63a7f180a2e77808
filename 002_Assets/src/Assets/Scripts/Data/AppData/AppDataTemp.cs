/*
 * Holds a single temporary SkipAd counter with no logic.
 */
namespace Assets.Scripts.Data.AppData
{
	public class AppDataTemp
	{
		public int SkipAd;
	}
}
