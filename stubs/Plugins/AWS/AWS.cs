// Stand-in for the AWS Mobile SDK for Unity (Amazon, Amazon.CognitoIdentity, Amazon.Runtime,
// Amazon.MobileAnalytics.*): nothing is sent; each call is recorded in MobileAnalyticsManager.Recorded
// (events as their JSON) and no error is ever raised.
using System;
using System.Collections.Generic;
using Newtonsoft.Json;
using UnityEngine;

namespace Amazon {
	public class RegionEndpoint {
		public static readonly RegionEndpoint USEast1 = new RegionEndpoint("us-east-1");
		public string SystemName { get; private set; }
		RegionEndpoint(string systemName) { SystemName = systemName; }
		public override string ToString() { return SystemName; }
	}

	public static class UnityInitializer {
		/// <summary>
		/// This stub only records the object's name, unlike the AWS SDK, whose initializer sets up
		/// the SDK's Unity support on that object.
		/// </summary>
		public static void AttachToGameObject(GameObject gameObject) {
			Amazon.MobileAnalytics.MobileAnalyticsManager.MobileAnalyticsManager.Recorded.Add("AttachToGameObject " + (gameObject == null ? "null" : gameObject.name));
		}
	}
}

namespace Amazon.Runtime {
	public abstract class AWSCredentials {
	}
}

namespace Amazon.CognitoIdentity {
	public class CognitoAWSCredentials : Amazon.Runtime.AWSCredentials {
		public string IdentityPoolId { get; private set; }
		public RegionEndpoint Region { get; private set; }
		/// <summary>
		/// This stub only keeps the pool ID and region, while the SDK's class obtains credentials
		/// from Amazon Cognito when they are needed.
		/// </summary>
		public CognitoAWSCredentials(string identityPoolId, RegionEndpoint region) {
			IdentityPoolId = identityPoolId;
			Region = region;
		}
	}
}

namespace Amazon.MobileAnalytics.Model {
	public class Event {
		public string EventType { get; set; }
		public string MarshallToJson() { return JsonConvert.SerializeObject(this); }
	}
}

namespace Amazon.MobileAnalytics.MobileAnalyticsManager {
	using Amazon.MobileAnalytics.Model;
	using Amazon.Runtime;

	public interface IEvent {
		string MarshallToJson();
	}

	public class CustomEvent : IEvent {
		public string EventType { get; private set; }
		public Dictionary<string, string> Attributes { get; private set; }
		public Dictionary<string, double> Metrics { get; private set; }

		public CustomEvent(string eventType) {
			EventType = eventType;
			Attributes = new Dictionary<string, string>();
			Metrics = new Dictionary<string, double>();
		}
		public void AddAttribute(string attributeName, string attributeValue) { Attributes[attributeName] = attributeValue; }
		public void AddMetric(string metricName, double metricValue) { Metrics[metricName] = metricValue; }
		public string MarshallToJson() { return JsonConvert.SerializeObject(this); }
	}

	public class MonetizationEvent : IEvent {
		public int? Quantity { get; set; }
		public double? ItemPrice { get; set; }
		public string ProductId { get; set; }
		public string ItemPriceFormatted { get; set; }
		public string Store { get; set; }
		public string TransactionId { get; set; }
		public string Currency { get; set; }
		public string MarshallToJson() { return JsonConvert.SerializeObject(this); }
	}

	public class MobileAnalyticsErrorEventArgs : EventArgs {
		public string ClassName { get; set; }
		public string ErrorMessage { get; set; }
		public Exception Exception { get; set; }
		public List<Event> UndeliveredEvents { get; set; }
	}

	public class MobileAnalyticsManager {
		public static readonly List<string> Recorded = new List<string>();
		static readonly Dictionary<string, MobileAnalyticsManager> s_Instances = new Dictionary<string, MobileAnalyticsManager>();

		static MobileAnalyticsManager() {
			Engine.WorldReset += () => { Recorded.Clear(); s_Instances.Clear(); };
		}

		public string AppId { get; private set; }
		public event EventHandler<MobileAnalyticsErrorEventArgs> MobileAnalyticsErrorEvent;

		/// <summary>
		/// The credential argument is ignored here. The SDK uses it to sign its requests to the
		/// service.
		/// </summary>
		public static MobileAnalyticsManager GetOrCreateInstance(string appID, AWSCredentials credential, RegionEndpoint regionEndpoint) {
			MobileAnalyticsManager m;
			if (!s_Instances.TryGetValue(appID, out m)) {
				m = new MobileAnalyticsManager { AppId = appID };
				s_Instances[appID] = m;
				Recorded.Add("GetOrCreateInstance " + appID + " " + regionEndpoint);
			}
			return m;
		}

		public void RecordEvent(IEvent theEvent) { Recorded.Add("RecordEvent " + theEvent.GetType().Name + " " + theEvent.MarshallToJson()); }
		public void PauseSession() { Recorded.Add("PauseSession"); }
		public void ResumeSession() { Recorded.Add("ResumeSession"); }
	}
}
