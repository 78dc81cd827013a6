/*
 * Holds sweep_count and charge_sweep_count as ints.
 */
namespace APIClass
{
	public class Player_Stage_Charge_Sweep_Count {
		public int sweep_count  {get; set;}
		public int charge_sweep_count  {get; set;}
	}
}
