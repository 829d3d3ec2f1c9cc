/*
 * Gathers hardware and operating system details through WMI queries from System.Management. The
 * constructor fills the public string fields once and turns a missing or empty answer into
 * "Unknown". The static methods return multi-line "Property: value" text about the BIOS, board,
 * processor, memory, sound, video and network adapters, or plain numbers. QueryProperty and
 * QueryAllProperties swallow every exception and return null, so none of these methods throws.
 */
using System;
using System.Management;
using System.Net.NetworkInformation;

namespace App.Ui
{
	internal class SystemInfo
	{
		// OS Information
		public string OsName;
		public string OsServicePack;
		public string OsVersion;
		public string OsLanguage;
		public string OsLocale;

		// Memory Information
		public string LogicalProcessorCount;
		public string ProcessorName;
		public string ProcessorCoreCount;
		public string TotalPhysicalMemory;
		public string FreePhysicalMemory;
		public string FreeVirtualMemory;

		public SystemInfo()
		{
			const string unknownText = "Unknown";

			string osNameText;
			string osVersionText;
			string servicePackValue;
			string osVersionValue;

			string logicalProcessorsText;
			string processorNameText;
			string coreCountText;
			string osNameValue;
			string coreCountValue;
			string processorNameValue;

			string logicalProcessorsValue = SystemInfo.QueryProperty("Win32_ComputerSystem", "NumberOfLogicalProcessors");

			if ((logicalProcessorsValue != null) && (logicalProcessorsValue != ""))
			{
				logicalProcessorsText = logicalProcessorsValue;
			}
			else
			{
				logicalProcessorsText = unknownText;
			}

			LogicalProcessorCount = logicalProcessorsText;

			// QueryProperty keeps the value from the last instance that has one, so with several
			// Win32_Processor instances the name and core count come from one processor only.
			processorNameValue = SystemInfo.QueryProperty("Win32_Processor", "Name");

			if ((processorNameValue != null) && (processorNameValue != ""))
			{
				processorNameText = processorNameValue;
			}
			else
			{
				processorNameText = unknownText;
			}

			ProcessorName = processorNameText;

			coreCountValue = SystemInfo.QueryProperty("Win32_Processor", "NumberOfCores");

			if ((coreCountValue != null) && (coreCountValue != ""))
			{
				coreCountText = coreCountValue;
			}
			else
			{
				coreCountText = unknownText;
			}

			ProcessorCoreCount = coreCountText;

			// Win32_ComputerSystem reports memory in bytes and Win32_OperatingSystem reports free
			// memory in kilobytes, hence the two formatters: 17179869184 bytes / 1048576 and
			// 16777216 KB / 1024 both give 16384 MB.
			TotalPhysicalMemory = FormatBytesAsMegabytes(SystemInfo.QueryProperty("Win32_ComputerSystem", "totalphysicalmemory"));
			FreePhysicalMemory = FormatKilobytesAsMegabytes(SystemInfo.QueryProperty("Win32_OperatingSystem", "FreePhysicalMemory"));
			FreeVirtualMemory = FormatKilobytesAsMegabytes(SystemInfo.QueryProperty("Win32_OperatingSystem", "FreeVirtualMemory"));

			osNameValue = SystemInfo.QueryProperty("Win32_OperatingSystem", "Caption");

			if ((osNameValue != null) && (osNameValue != ""))
			{
				osNameText = osNameValue;
			}
			else
			{
				osNameText = unknownText;
			}

			OsName = osNameText;

			osVersionValue = SystemInfo.QueryProperty("Win32_OperatingSystem", "Version");

			if ((osVersionValue != null) && (osVersionValue != ""))
			{
				osVersionText = osVersionValue;
			}
			else
			{
				osVersionText = unknownText;
			}

			OsVersion = osVersionText;

			servicePackValue = SystemInfo.QueryProperty("Win32_OperatingSystem", "CSDVersion");

			// osNameText is reused for the service pack. OsName already holds its own value, so
			// only OsServicePack takes this one, and the "Unknown" fallback is then replaced by
			// "None or unknown".
			if ((servicePackValue != null) && (servicePackValue != ""))
			{
				osNameText = servicePackValue;
			}
			else
			{
				osNameText = unknownText;
			}

			OsServicePack = osNameText;

			if (osNameText == unknownText)
			{
				OsServicePack = "None or unknown";
			}

			// OSLanguage is a decimal locale ID and Locale a hexadecimal one, which is why the two
			// formatters parse differently: "1033" and "0409" both give culture 1033.
			OsLanguage = FormatLanguage(SystemInfo.QueryProperty("Win32_OperatingSystem", "OSLanguage"));
			OsLocale = FormatLocale(SystemInfo.QueryProperty("Win32_OperatingSystem", "Locale"));
		}

		/// <summary>
		/// Any exception while reading the name yields null.
		/// </summary>
		public static string GetMachineName()
		{
			string result = null;
			try
			{
				result = Environment.MachineName;
			}
			catch (Exception)
			{
			}

			return result;
		}

		public static string GetBiosInfo()
		{
			bool failed;

			// With includeErrorDetails false, a failed query yields null, or the lines gathered
			// before the failure; the failed flag is discarded.
			return QueryAllProperties("SELECT Name, Manufacturer, SerialNumber FROM Win32_Bios", false, out failed);
		}

		public static string GetBaseBoardInfo()
		{
			bool failed;

			return QueryAllProperties("SELECT Manufacturer, Name, Version, SerialNumber FROM Win32_BaseBoard", false, out failed);
		}

		public static string GetComputerSystemInfo()
		{
			bool failed;

			return QueryAllProperties("SELECT Manufacturer, Model FROM Win32_ComputerSystem", false, out failed);
		}

		public static string GetPhysicalMemoryInfo()
		{
			bool failed;

			return QueryAllProperties("SELECT Capacity FROM Win32_PhysicalMemory", false, out failed);
		}

		public static string GetSoundDeviceInfo()
		{
			bool failed;

			return QueryAllProperties("SELECT Manufacturer, Name FROM Win32_SoundDevice", false, out failed);
		}

		public static string GetVideoControllerInfo()
		{
			bool failed;

			return QueryAllProperties("SELECT Name FROM Win32_VideoController", false, out failed);
		}

		public static string GetNetworkAdapterInfo()
		{
			string result = null;
			try
			{
				foreach (NetworkInterface networkInterface in NetworkInterface.GetAllNetworkInterfaces())
				{
					// Tunnel, loopback and PPP interfaces are left out. Each remaining interface
					// adds a description line and a MAC line written as hexadecimal digits without
					// separators. += on the null start treats it as empty, so the result stays
					// null when no interface qualifies.
					if ((networkInterface.NetworkInterfaceType != NetworkInterfaceType.Tunnel) && (networkInterface.NetworkInterfaceType != NetworkInterfaceType.Loopback) && (networkInterface.NetworkInterfaceType != NetworkInterfaceType.Ppp))
					{
						result += ("Name: " + networkInterface.Description + Environment.NewLine);
						result += ("MAC: " + networkInterface.GetPhysicalAddress().ToString() + Environment.NewLine);
					}
				}
			}
			catch (Exception)
			{
			}

			return result;
		}

		public static string GetProcessorInfo()
		{
			bool failed;

			return QueryAllProperties("SELECT Name, ProcessorId, Manufacturer FROM Win32_Processor", false, out failed);
		}

		public static ulong GetTotalPhysicalMemory()
		{
			string value = QueryProperty("Win32_ComputerSystem", "totalphysicalmemory");

			// 0 stands both for a failed query and for unparsable text, so callers cannot tell it
			// apart from a real zero.
			if (!String.IsNullOrEmpty(value) && ulong.TryParse(value, out ulong memory))
			{
				return memory;
			}
			else
			{
				return 0;
			}
		}

		public static uint GetLogicalProcessorCount()
		{
			string value = QueryProperty("Win32_ComputerSystem", "NumberOfLogicalProcessors");

			if (!String.IsNullOrEmpty(value) && uint.TryParse(value, out uint count))
			{
				return count;
			}
			else
			{
				return 0;
			}
		}

		/// <summary>
		/// Appends one "Name: value" line for each property of every returned object, with "**
		/// UNKNOWN **" for null values and no separator between objects. With includeErrorDetails
		/// true, a failure replaces all the text with the message and stack trace.
		/// </summary>
		private static string QueryAllProperties(string query, bool includeErrorDetails, out bool failed)
		{
			string result = null;
			failed = false;

			try
			{
				using ManagementObjectSearcher searcher = new ManagementObjectSearcher(query);
				using ManagementObjectCollection objects = searcher.Get();

				foreach (ManagementObject managementObject in objects)
				{
					foreach (PropertyData property in managementObject.Properties)
					{
						string valueText;

						if (property.Value != null)
						{
							valueText = property.Value.ToString();
						}
						else
						{
							valueText = "** UNKNOWN **";
						}

						result += (property.Name + ": " + valueText + Environment.NewLine);
					}
					// Each object is disposed after it is read, while the using declarations
					// release the searcher and the collection.
					managementObject.Dispose();
				}
			}
			catch (Exception e)
			{
				failed = true;

				if (includeErrorDetails == true)
				{
					result = "FAILURE:" + Environment.NewLine;
					result += e.Message + Environment.NewLine;
					result += e.StackTrace;
				}
			}

			return result;
		}

		/// <summary>
		/// Builds "SELECT property FROM class". Every object with a non-null value overwrites
		/// result, so the last one wins, and any exception yields null.
		/// </summary>
		private static string QueryProperty(string className, string propertyName)
		{
			string result = null;
			try
			{
				using ManagementObjectSearcher searcher = new ManagementObjectSearcher("SELECT " + propertyName + " FROM " + className + "");
				using ManagementObjectCollection objects = searcher.Get();

				foreach (ManagementObject managementObject in objects)
				{
					if (managementObject[propertyName] != null)
					{
						result = managementObject[propertyName].ToString();
					}
					managementObject.Dispose();
				}
			}
			catch (Exception)
			{
			}

			return result;
		}

		private string FormatBytesAsMegabytes(string value)
		{
			try
			{
				// Int64.Parse throws on null or non-numeric text, and that is caught, so such text
				// passes through unchanged and only null or empty becomes "Unknown". The division
				// truncates, so 1572863 bytes give 1 MB.
				value = Int64.Parse(value) / 1048576 + " MB";
			}
			catch (Exception)
			{
			}

			const string unknownText = "Unknown";
			string result = unknownText;

			if ((value != null) && (value != ""))
			{
				result = value;
			}

			return result;
		}

		private string FormatKilobytesAsMegabytes(string value)
		{
			try
			{
				value = Int64.Parse(value) / 1024 + " MB";
			}
			catch (Exception)
			{
			}

			const string unknownText = "Unknown";
			string result = unknownText;

			if ((value != null) && (value != ""))
			{
				result = value;
			}

			return result;
		}

		private string FormatLanguage(string value)
		{
			try
			{
				// CultureInfo throws for an unknown ID, which leaves the raw number; 1033 gives
				// "en-US - English (United States)".
				System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo(Int32.Parse(value));
				value = culture.ToString() + " - " + culture.EnglishName;
			}
			catch (Exception)
			{
			}

			const string unknownText = "Unknown";
			string result = unknownText;

			if ((value != null) && (value != ""))
			{
				result = value;
			}

			return result;
		}

		private string FormatLocale(string value)
		{
			try
			{
				// HexNumber reads the text as hexadecimal, so "0409" becomes 0x409 = 1033.
				System.Globalization.CultureInfo culture = new System.Globalization.CultureInfo(Int32.Parse(value, System.Globalization.NumberStyles.HexNumber));
				value = culture.ToString() + " - " + culture.EnglishName;
			}
			catch (Exception)
			{
			}

			const string unknownText = "Unknown";
			string result = unknownText;

			if ((value != null) && (value != ""))
			{
				result = value;
			}

			return result;
		}
	}
}
