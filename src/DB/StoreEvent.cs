namespace DB
{
	/// <summary>
	/// A scheduled store offer as the shop preview takes it: the store item, its IAP and its
	/// schedule. Converts from the global StoreEvent that GSStoreEvent lists.
	/// </summary>
	public class StoreEvent : Schedulable
	{
		public int storeItemID;
		public int IAPID;
		public GSSchedule schedule { get; set; }

		public static implicit operator StoreEvent(global::StoreEvent e)
		{
			if (e == null)
				return null;
			return new StoreEvent { storeItemID = e.storeItemID, IAPID = e.IAPID, schedule = e.schedule };
		}
	}
}
