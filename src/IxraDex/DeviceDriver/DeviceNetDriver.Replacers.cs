/*
 * Refreshes a set of tags by reading each one and copying the result into its record, then swaps
 * the refreshed set into the caller's reference. The same part of the class sets up the instance
 * and static state and lets only one instance at a time run the monitor task. The many small
 * nested classes each hold one value and return it from a (key, oldValue) method, so when passed
 * as a ConcurrentDictionary update delegate they overwrite the entry whatever it held.
 * SerialPortSettings turns text settings into SerialPort properties.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO.Ports;
using System.Threading;
using OpcBasic;

namespace IxraDex.DeviceDriver
{
	public partial class DeviceNetDriver : DriverInterface
	{
		public bool ReadTagList_Siemens(ref ConcurrentDictionary<string, object> cdPlcTag, out string errorMessage)
		{
			// Results go into a fresh dictionary, and the caller's reference is swapped only after
			// every tag has been read, so a failure part-way never leaves the caller holding a
			// half-refreshed set.
			ConcurrentDictionary<string, object> concurrentDictionary = new ConcurrentDictionary<string, object>();
			bool result;
			try
			{
				foreach (KeyValuePair<string, object> keyValuePair in cdPlcTag)
				{
					string tagAdr = keyValuePair.Key.ToString();
					// Each value must be a TagFormat. Any other type throws here, and the catch
					// below then returns false.
					TagFormat tagFormat = (TagFormat)keyValuePair.Value;
					TagFormat readTag;
					// The return value of the read is ignored. The outcome is judged only from
					// readTag's Code, and if readTag comes back null, the next line throws into
					// the catch.
					this.ReadTagObject(tagAdr, out readTag);
					tagFormat.TagValue = readTag.TagValue;
					tagFormat.Code = readTag.Code;
					tagFormat.Message = readTag.Message;
					// A tag counts as online only when the read reported code 0. For example, code
					// 0 gives true and code 5 gives false.
					tagFormat.IsOnLine = (readTag.Code == 0);
					// Keys come from a dictionary, so they are unique and this add cannot fail on
					// a duplicate.
					concurrentDictionary.TryAdd(keyValuePair.Key, tagFormat);
				}
				errorMessage = "";
				cdPlcTag = concurrentDictionary;
				result = true;
			}
			catch (Exception ex)
			{
				errorMessage = ex.ToString();
				// On any failure the caller's dictionary is set to null, not left as it was.
				// Callers must check the result before using cdPlcTag.
				cdPlcTag = null;
				result = false;
			}
			return result;
		}

		public DeviceNetDriver()
		{
			this.currentReadType = 0;
			this.isWriteMonitorLog = 0;
			this.threadList = new List<Thread>();
			this.isExitApp = false;
			// Instance-level lock object, separate from the type-wide lock that RunExclusive uses.
			this.lockObj = new object();
		}

		static DeviceNetDriver()
		{
			// Static caches are shared by every driver instance in the process and are created
			// once, before first use of the type.
			DeviceNetDriver.DriverCache = new ConcurrentDictionary<string, ConcurrentDictionary<string, object>>();
			DeviceNetDriver.cd_Ip_OnLineTag = new ConcurrentDictionary<string, string>();
			DeviceNetDriver.isStaticInit = false;
			DeviceNetDriver.staticCache = null;
		}

		private void RunExclusive()
		{
			// The flag is static, so while one instance is inside the call below, calls from every
			// other instance are skipped, not queued. It is tested and set under one lock, so two
			// instances cannot both enter.
			bool enter;
			lock (typeof(DeviceNetDriver)) { enter = !DeviceNetDriver.isStaticInit; DeviceNetDriver.isStaticInit = true; }
			if (enter)
			{
				this.First_TarMonitor_Task();
				// The flag is cleared only after the task returns, so a later call from any
				// instance can start it again.
				DeviceNetDriver.isStaticInit = false;
			}
		}

		private sealed class TagReplacer01
		{
			public TagFormat Tag;

			/// <summary>
			/// Shape of a ConcurrentDictionary&lt;string, object&gt; update factory; the old value
			/// is discarded and the held tag is stored.
			/// </summary>
			internal object Replace(string key, object oldValue)
			{
				return this.Tag;
			}
		}

		private sealed class TagReplacer02
		{
			public TagFormat Tag;

			internal object Replace(string key, object oldValue)
			{
				return this.Tag;
			}
		}

		private sealed class ConnStateReplacer
		{
			public HDConnState State;

			public string Text;

			internal object ReplaceState(string key, object oldValue)
			{
				// Stores the held connection state boxed as object, for dictionaries whose values
				// are typed object.
				return this.State;
			}

			internal object ReplaceText(string key, object oldValue)
			{
				// Same replacement, but stores the text form of the state.
				return this.Text;
			}
		}

		private sealed class StringReplacer
		{
			public string Value;

			/// <summary>
			/// Typed for a ConcurrentDictionary&lt;string, string&gt;, such as the static
			/// string-to-string map.
			/// </summary>
			internal string Replace(string key, string oldValue)
			{
				return this.Value;
			}
		}

		private sealed class TagReplacer03
		{
			public TagFormat Tag;

			internal object Replace(string key, object oldValue)
			{
				return this.Tag;
			}
		}

		private sealed class DictionaryReplacer1
		{
			public ConcurrentDictionary<string, object> Tags;

			/// <summary>
			/// Typed for a dictionary whose values are tag dictionaries, as in DriverCache. The
			/// whole inner dictionary is replaced by the held one, not merged with it.
			/// </summary>
			internal ConcurrentDictionary<string, object> Replace(string key, ConcurrentDictionary<string, object> oldValue)
			{
				return this.Tags;
			}
		}

		private sealed class TagReplacer04
		{
			public TagFormat Tag;

			internal object Replace(string key, object oldValue)
			{
				return this.Tag;
			}
		}

		private sealed class TagReplacer05
		{
			public TagFormat Tag;

			internal object Replace(string key, object oldValue)
			{
				return this.Tag;
			}
		}

		private sealed class TagReplacer06
		{
			public TagFormat Tag;

			internal object Replace(string key, object oldValue)
			{
				return this.Tag;
			}
		}

		private sealed class TagReplacer07
		{
			public TagFormat Tag;

			internal object Replace(string key, object oldValue)
			{
				return this.Tag;
			}
		}

		private sealed class TagReplacer08
		{
			public TagFormat Tag;

			internal object Replace(string key, object oldValue)
			{
				return this.Tag;
			}
		}

		private sealed class TagReplacer09
		{
			public TagFormat Tag;

			internal object Replace(string key, object oldValue)
			{
				return this.Tag;
			}
		}

		private sealed class TagReplacer10
		{
			public TagFormat Tag;

			internal object Replace(string key, object oldValue)
			{
				return this.Tag;
			}
		}

		private sealed class TagReplacer11
		{
			public TagFormat Tag;

			internal object Replace(string key, object oldValue)
			{
				return this.Tag;
			}
		}

		private sealed class TagReplacer12
		{
			public TagFormat Tag;

			internal object Replace(string key, object oldValue)
			{
				return this.Tag;
			}
		}

		private sealed class ConnStateMultiReplacer
		{
			public HDConnState State;

			/// <summary>
			/// Delegate fields of the same (key, oldValue) shape as the methods below.
			/// </summary>
			public Func<string, object, object> FirstFactory;

			public Func<string, object, object> SecondFactory;

			/// <summary>
			/// All three methods return the same held state; they differ only in being separate
			/// delegate targets.
			/// </summary>
			internal object ReplaceState1(string key, object oldValue)
			{
				return this.State;
			}

			internal object ReplaceState2(string key, object oldValue)
			{
				return this.State;
			}

			internal object ReplaceState3(string key, object oldValue)
			{
				return this.State;
			}
		}

		private sealed class ObjectReplacer
		{
			public object Value;

			internal object Replace(string key, object oldValue)
			{
				return this.Value;
			}
		}

		private sealed class SerialPortSettings
		{
			public string PortNameText;

			public string BaudRateText;

			public string DataBitsText;

			public string StopBitsText;

			public string ParityText;

			/// <summary>
			/// Every text field must be non-null, because each is tested with Length. An empty
			/// string means "use the default".
			/// </summary>
			internal void Apply(SerialPort serialPort)
			{
				// The port name is always assigned, even when empty.
				serialPort.PortName = this.PortNameText;
				// With empty baud text, the port keeps whatever baud rate it already had; only
				// this setting has no fixed default here. Non-numeric text throws FormatException
				// out of Apply.
				if (this.BaudRateText.Length > 0)
				{
					serialPort.BaudRate = Convert.ToInt32(this.BaudRateText);
				}
				// Data bits, stop bits and parity are first reset to 8, One and None, so a blank
				// field never carries over a value from an earlier configuration.
				serialPort.DataBits = 8;
				if (this.DataBitsText.Length > 0)
				{
					serialPort.DataBits = Convert.ToInt32(this.DataBitsText);
				}
				serialPort.StopBits = StopBits.One;
				if (this.StopBitsText.Length > 0)
				{
					// The parse ignores case, so "two" gives StopBits.Two. Numeric text such as
					// "2" is also accepted by Enum.Parse. Unknown names throw ArgumentException.
					StopBits stopBits = (StopBits)Enum.Parse(typeof(StopBits), this.StopBitsText, true);
					serialPort.StopBits = stopBits;
				}
				serialPort.Parity = Parity.None;
				if (this.ParityText.Length > 0)
				{
					// As with stop bits, "even" parses to Parity.Even, regardless of case.
					Parity parity = (Parity)Enum.Parse(typeof(Parity), this.ParityText, true);
					serialPort.Parity = parity;
				}
			}
		}

		private sealed class TagReplacer13
		{
			public TagFormat Tag;

			internal object Replace(string key, object oldValue)
			{
				return this.Tag;
			}
		}

		private sealed class TagReplacer14
		{
			public TagFormat Tag;

			internal object Replace(string key, object oldValue)
			{
				return this.Tag;
			}
		}

		private sealed class TagReplacer15
		{
			public TagFormat Tag;

			internal object Replace(string key, object oldValue)
			{
				return this.Tag;
			}
		}

		private sealed class TagReplacer16
		{
			public TagFormat Tag;

			internal object Replace(string key, object oldValue)
			{
				return this.Tag;
			}
		}

		private sealed class TagReplacer17
		{
			public TagFormat Tag;

			internal object Replace(string key, object oldValue)
			{
				return this.Tag;
			}
		}

		private sealed class TagReplacer18
		{
			public TagFormat Tag;

			internal object Replace(string key, object oldValue)
			{
				return this.Tag;
			}
		}

		private sealed class TagReplacer19
		{
			public TagFormat Tag;

			internal object Replace(string key, object oldValue)
			{
				return this.Tag;
			}
		}

		private sealed class TagReplacer20
		{
			public TagFormat Tag;

			internal object Replace(string key, object oldValue)
			{
				return this.Tag;
			}
		}

		private sealed class TagReplacer21
		{
			public TagFormat Tag;

			internal object Replace(string key, object oldValue)
			{
				return this.Tag;
			}
		}

		private sealed class TagReplacer22
		{
			public TagFormat Tag;

			internal object Replace(string key, object oldValue)
			{
				return this.Tag;
			}
		}

		private sealed class TagReplacer23
		{
			public TagFormat Tag;

			internal object Replace(string key, object oldValue)
			{
				return this.Tag;
			}
		}

		private sealed class TagReplacer24
		{
			public TagFormat Tag;

			internal object Replace(string key, object oldValue)
			{
				return this.Tag;
			}
		}

		private sealed class TagReplacer25
		{
			public TagFormat Tag;

			internal object Replace(string key, object oldValue)
			{
				return this.Tag;
			}
		}

		private sealed class TagReplacer26
		{
			public TagFormat Tag;

			internal object Replace(string key, object oldValue)
			{
				return this.Tag;
			}
		}

		private sealed class DictionaryObjectReplacer1
		{
			public ConcurrentDictionary<string, object> Tags;

			/// <summary>
			/// Returns the tag dictionary typed as object, for caches whose values are typed object
			/// and not a dictionary type.
			/// </summary>
			internal object Replace(string key, object oldValue)
			{
				return this.Tags;
			}
		}

		private sealed class DictionaryReplacer2
		{
			public ConcurrentDictionary<string, object> Tags;

			internal ConcurrentDictionary<string, object> Replace(string key, ConcurrentDictionary<string, object> oldValue)
			{
				return this.Tags;
			}
		}

		private sealed class DictionaryObjectReplacer2
		{
			public ConcurrentDictionary<string, object> Tags;

			internal object Replace(string key, object oldValue)
			{
				return this.Tags;
			}
		}

		private sealed class DictionaryReplacer3
		{
			public ConcurrentDictionary<string, object> Tags;

			internal ConcurrentDictionary<string, object> Replace(string key, ConcurrentDictionary<string, object> oldValue)
			{
				return this.Tags;
			}
		}

		private sealed class DictionaryObjectReplacer3
		{
			public ConcurrentDictionary<string, object> Tags;

			internal object Replace(string key, object oldValue)
			{
				return this.Tags;
			}
		}

		private sealed partial class TagDictionaryScope
		{
			/// <summary>
			/// Holds one tag dictionary.
			/// </summary>
			public ConcurrentDictionary<string, object> Tags;
		}
	}
}
