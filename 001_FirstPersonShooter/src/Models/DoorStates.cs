/*
 * Door states: closed, open, and the in-between opening and closing.
 */
namespace FirstPersonShooter.Models
{
	public enum DoorStates
	{
		Closed,
		Open,
		Opening,
		Closing,
	}

}
