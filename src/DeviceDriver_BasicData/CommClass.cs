/*
 * Three plain data holders that carry values between parts of the driver. CustomeEvetnArgs and
 * PlcStateEvetnArgs derive from EventArgs, so they can be passed as event payloads, while
 * DeviceState is a standalone record. The classes share no state and need no particular call
 * order, since every property simply reads or writes its own backing field.
 */
using System;

namespace DeviceDriver_BasicData
{
	/// <summary>
	/// The runtime serializers can handle this class, but only if every value stored in its
	/// object-typed fields is itself serializable.
	/// </summary>
	[Serializable]
	public class CustomeEvetnArgs : EventArgs
	{
		/// <summary>
		/// Most fields are typed object, so any value can be stored and readers must cast it back.
		/// Two boxed numbers compared with == are compared by reference, so use Equals instead.
		/// </summary>
		private object tagKey;

		private object tagName;

		private object tagType;

		private object opName;

		private object tagValue;

		private object tagValueType;

		private object tagQuality;

		/// <summary>
		/// Time stamps are kept as strings rather than DateTime, so their format is whatever the
		/// writer supplies.
		/// </summary>
		private string timeStamp;

		private object tagID;

		private object tagTypeCodeID;

		private object tagTypeID;

		private object dataDources;

		private object isSaveToSql;

		private object isWebSocket;

		private object isFirstValue;

		private object tagTypeActual;

		private object isMonitor;

		private object shaftID;

		private object itemName;

		private object unit;

		private object tagValueUp;

		private object tagValueDown;

		private object tagValeNormal;

		private object isGoodBad;

		private object tagOrderBy;

		private object tagItemOrderBy;

		private object tagProperty;

		/// <summary>
		/// This is the only int field, so it defaults to 0 without the constructor setting it.
		/// </summary>
		private int tagKeepTime;

		/// <summary>
		/// This field and timeStampBefore can hold an earlier value and its time stamp next to the
		/// current pair. The constructor leaves both null.
		/// </summary>
		private object tagValueBefore;

		private string timeStampBefore;

		public object TagKey
		{
			get
			{
				return tagKey;
			}
			set
			{
				tagKey = value;
			}
		}

		public object TagName
		{
			get
			{
				return tagName;
			}
			set
			{
				tagName = value;
			}
		}

		public object TagType
		{
			get
			{
				return tagType;
			}
			set
			{
				tagType = value;
			}
		}

		public object TagValueType
		{
			get
			{
				return tagValueType;
			}
			set
			{
				tagValueType = value;
			}
		}

		public object TagValue
		{
			get
			{
				return tagValue;
			}
			set
			{
				tagValue = value;
			}
		}

		public object OpName
		{
			get
			{
				return opName;
			}
			set
			{
				opName = value;
			}
		}

		public object TagQuality
		{
			get
			{
				return tagQuality;
			}
			set
			{
				tagQuality = value;
			}
		}

		public string TimeStamp
		{
			get
			{
				return timeStamp;
			}
			set
			{
				timeStamp = value;
			}
		}

		public object TagID
		{
			get
			{
				return tagID;
			}
			set
			{
				tagID = value;
			}
		}

		public object TagTypeCodeID
		{
			get
			{
				return tagTypeCodeID;
			}
			set
			{
				tagTypeCodeID = value;
			}
		}

		public object TagTypeID
		{
			get
			{
				return tagTypeID;
			}
			set
			{
				tagTypeID = value;
			}
		}

		public object DataDources
		{
			get
			{
				return dataDources;
			}
			set
			{
				dataDources = value;
			}
		}

		public object IsSaveToSql
		{
			get
			{
				return isSaveToSql;
			}
			set
			{
				isSaveToSql = value;
			}
		}

		public object IsWebSocket
		{
			get
			{
				return isWebSocket;
			}
			set
			{
				isWebSocket = value;
			}
		}

		public object IsFirstValue
		{
			get
			{
				return isFirstValue;
			}
			set
			{
				isFirstValue = value;
			}
		}

		public object TagTypeActual
		{
			get
			{
				return tagTypeActual;
			}
			set
			{
				tagTypeActual = value;
			}
		}

		public object IsMonitor
		{
			get
			{
				return isMonitor;
			}
			set
			{
				isMonitor = value;
			}
		}

		public object ShaftID
		{
			get
			{
				return shaftID;
			}
			set
			{
				shaftID = value;
			}
		}

		public object ItemName
		{
			get
			{
				return itemName;
			}
			set
			{
				itemName = value;
			}
		}

		public object Unit
		{
			get
			{
				return unit;
			}
			set
			{
				unit = value;
			}
		}

		public object TagValueUp
		{
			get
			{
				return tagValueUp;
			}
			set
			{
				tagValueUp = value;
			}
		}

		public object TagValueDown
		{
			get
			{
				return tagValueDown;
			}
			set
			{
				tagValueDown = value;
			}
		}

		public object TagValeNormal
		{
			get
			{
				return tagValeNormal;
			}
			set
			{
				tagValeNormal = value;
			}
		}

		public object IsGoodBad
		{
			get
			{
				return isGoodBad;
			}
			set
			{
				isGoodBad = value;
			}
		}

		public object TagOrderBy
		{
			get
			{
				return tagOrderBy;
			}
			set
			{
				tagOrderBy = value;
			}
		}

		public object TagItemOrderBy
		{
			get
			{
				return tagItemOrderBy;
			}
			set
			{
				tagItemOrderBy = value;
			}
		}

		public object TagProperty
		{
			get
			{
				return tagProperty;
			}
			set
			{
				tagProperty = value;
			}
		}

		public int TagKeepTime
		{
			get
			{
				return tagKeepTime;
			}
			set
			{
				tagKeepTime = value;
			}
		}

		public object TagValueBefore
		{
			get
			{
				return tagValueBefore;
			}
			set
			{
				tagValueBefore = value;
			}
		}

		public string TimeStampBefore
		{
			get
			{
				return timeStampBefore;
			}
			set
			{
				timeStampBefore = value;
			}
		}

		/// <summary>
		/// Only eight fields are seeded here. tagKey, tagType, tagValue, tagValueType and
		/// tagQuality get a boxed int 0, and tagName, opName and timeStamp get an empty string.
		/// Every other object or string field stays null. For example, on a fresh instance
		/// (int)TagValue returns 0, but (double)TagValue throws InvalidCastException, because a
		/// boxed int unboxes only to int.
		/// </summary>
		public CustomeEvetnArgs()
		{
			tagKey = 0;
			tagName = "";
			tagType = 0;
			opName = "";
			tagValue = 0;
			tagValueType = 0;
			tagQuality = 0;
			timeStamp = "";
		}
	}
	/// <summary>
	/// This class has no Serializable attribute and no constructor, so IP and OnLine both start
	/// null. Because OnLine is object, calling (bool)OnLine before it has been assigned throws
	/// NullReferenceException.
	/// </summary>
	public class PlcStateEvetnArgs : EventArgs
	{
		private object ip;

		private object onLine;

		public object IP
		{
			get
			{
				return ip;
			}
			set
			{
				ip = value;
			}
		}

		public object OnLine
		{
			get
			{
				return onLine;
			}
			set
			{
				onLine = value;
			}
		}
	}
	/// <summary>
	/// This class does not derive from EventArgs and uses concrete types. OnLine therefore defaults
	/// to false, while IP and DeviceType start null.
	/// </summary>
	public class DeviceState
	{
		private string ip;

		private string deviceType;

		private bool onLine;

		public string IP
		{
			get
			{
				return ip;
			}
			set
			{
				ip = value;
			}
		}

		public string DeviceType
		{
			get
			{
				return deviceType;
			}
			set
			{
				deviceType = value;
			}
		}

		public bool OnLine
		{
			get
			{
				return onLine;
			}
			set
			{
				onLine = value;
			}
		}
	}
}
