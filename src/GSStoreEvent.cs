/*
 * Store event rows link a store item to an IAP ID. GetSchedulablesForCurrentDate asks GSSchedule
 * for the StoreEvent instances scheduled now, and FromStatic copies both IDs onto a StoreEvent and
 * attaches its schedule.
 */
using System;
using System.Collections.Generic;
using Core;

[Serializable()]
public class GSStoreEvent : GSStaticData<GSStoreEvent>, IStaticData
{
	public int storeItemID;
	public int IAPID;
	
	public void PostProcessData()
	{	
	}
	
	public static List<StoreEvent> GetSchedulablesForCurrentDate()
	{
		return GSSchedule.GetSchedulablesForCurrentDate<StoreEvent>();
	}
}

public class StoreEvent : GSStoreEvent, Schedulable
{	
	public GSSchedule schedule {get;set;}
	
	public static StoreEvent FromStatic(GSStoreEvent staticStoreEvent, GSSchedule schedule)
	{
		return new StoreEvent { 
							storeItemID = staticStoreEvent.storeItemID, 
							IAPID = staticStoreEvent.IAPID,
							schedule = schedule,
		};
	}
}
