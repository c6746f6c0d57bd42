/*
 * Helpers that link a drive instance's online variables to display code. Each watch path is the
 * instance path, a dot and a variable name, resolved for the device's application, and each watch
 * drives a change handler. Callers keep the returned watches and pass them to the suspend, resume
 * and release helpers. Formatters turn a watch value into text, and StateFilter wraps a formatter
 * so that a non-normal watch state is shown instead of the value.
 */
using PELTELOR.ElreVia.Core.LanguageModel;
using PELTELOR.ElreVia.Core.Online;
using System;
using System.Collections.Generic;
using System.Text;

namespace PELTELOR.ElreVia.DeviceEditorSoftMotion
{

	internal static class OCH
	{
		public static IList<IOnlineVarRef> CreateWatches(IEnumerable<Tuple<string, OnlineVarRefEventHandler>> vars, ISMDeviceContext smc, string stDriveInstPath)
		{
			List<IOnlineVarRef> onlineVarRefs = new List<IOnlineVarRef>();
			// With no device or an empty application id the list comes back empty, so callers can
			// still iterate it safely.
			if (smc.GetDevice(false) != null)
			{
				Guid appGuid = smc.GetAppGuid();
				if (appGuid != Guid.Empty)
				{
					foreach (Tuple<string, OnlineVarRefEventHandler> var in vars)
					{
						try
						{
							// Instance path "Drv" and variable "Pos" resolve "Drv.Pos". A variable
							// that fails to resolve or watch is skipped by the empty catch, so the
							// result can hold fewer watches than vars.
							IVarRef varReference = APEnvironment.LanguageModelMgr.GetVarReference(appGuid, stDriveInstPath + "." + var.Item1);
							IOnlineVarRef onlineVarRef = APEnvironment.OnlineMgr.CreateWatch(varReference);
							onlineVarRef.Changed += var.Item2;
							// The watch is added before the handler call, so a handler that throws
							// still leaves the watch in the list.
							onlineVarRefs.Add(onlineVarRef);
							// The handler runs once at once, so it sees the current watch without
							// waiting for a Changed event.
							var.Item2(onlineVarRef);
						}
						catch
						{
						}
					}
				}
			}
			return onlineVarRefs;
		}

		/// <summary>
		/// Returns true only when resolving, watching and writing all succeed. Any exception,
		/// including one from GetApplication, gives false.
		/// </summary>
		public static bool WriteValue(string var, Guid gdApp, string stDriveInstPath, object o)
		{
			try
			{
				IVarRef varReference = APEnvironment.LanguageModelMgr.GetVarReference(gdApp, stDriveInstPath + "." + var);
				// A watch is created only to carry the prepared value for this single write; it is
				// released after the write.
				IOnlineVarRef onlineVarRef = APEnvironment.OnlineMgr.CreateWatch(varReference);
				try
				{
					onlineVarRef.PreparedValue = o;
					APEnvironment.OnlineMgr.GetApplication(gdApp).WriteVariables(new IOnlineVarRef[] { onlineVarRef });
				}
				finally
				{
					onlineVarRef.Release();
				}
				return true;
			}
			catch
			{
			}
			return false;
		}

		public static void ReleaseWatches(IEnumerable<IOnlineVarRef> ovrs)
		{
			foreach (IOnlineVarRef ovr in ovrs)
			{
				ovr.Release();
			}
		}

		public static void SuspendWatches(IEnumerable<IOnlineVarRef> ovrs)
		{
			foreach (IOnlineVarRef ovr in ovrs)
			{
				ovr.SuspendMonitoring();
			}
		}

		public static void ResumeWatches(IEnumerable<IOnlineVarRef> ovrs)
		{
			foreach (IOnlineVarRef ovr in ovrs)
			{
				ovr.ResumeMonitoring();
			}
		}

		/// <summary>
		/// Returns "" when the value is not a ushort, so callers never see a code suffix for other
		/// types. The raw code is always appended in parentheses, e.g. 85 gives "synchronizing
		/// (85)" and 50 gives "&lt;unknown text&gt; (50)".
		/// </summary>
		public static string TranslateCommunicationState(IOnlineVarRef varRef)
		{
			if (varRef.Value.GetType() != typeof(ushort))
			{
				return "";
			}
			StringBuilder sb = new StringBuilder();
			ushort us = (ushort)varRef.Value;
			// 0xFFFF is tested first, so it never reaches the 1000-and-up branch. Values 30 to 79,
			// 101 to 199 and 211 to 999 get the unknown text.
			if (us == 0xFFFF)
			{
				sb.Append(Strings.CommunicationState_FFFF);
			}
			else if ((0 <= us) && (us < 10))
			{
				sb.Append(Strings.CommunicationState_0_9);
			}
			else if ((10 <= us) && (us < 20))
			{
				sb.Append(Strings.CommunicationState_10_19);
			}
			else if ((20 <= us) && (us < 30))
			{
				sb.Append(Strings.CommunicationState_20_29);
			}
			else if ((80 <= us) && (us <= 89))
			{
				sb.Append(Strings.CommunicationState_80_89);
			}
			else if ((90 <= us) && (us < 100))
			{
				sb.Append(Strings.CommunicationState_90);
			}
			else if (100 == us)
			{
				sb.Append(Strings.CommunicationState_100);
			}
			else if ((200 <= us) && (us <= 210))
			{
				sb.Append(Strings.CommunicationState_200_210);
			}
			else if (1000 <= us)
			{
				sb.Append(Strings.CommunicationState_1000);
			}
			else
			{
				sb.Append(Strings.CommunicationState_unknown);
			}
			sb.AppendFormat(" ({0})", us);
			return sb.ToString();
		}

		public static string TranslateAxisState(IOnlineVarRef varRef)
		{
			object v = varRef.Value;
			// Only an exact Int16 or string value is accepted. Other integer types, such as Int32,
			// give "<invalid type>".
			if (v.GetType() == typeof(Int16))
			{
				switch ((Int16)v)
				{
					case 0:
						return "power off";

					case 1:
						return "errorstop";

					case 2:
						return "stopping";

					case 3:
						return "standstill";

					case 4:
						return "discrete motion";

					case 5:
						return "continuous motion";

					case 6:
						return "synchronized motion";

					case 7:
						return "homing";

					default:
						return "<invalid>";
				}
			}
			else if (v.GetType() == typeof(string))
			{
				return (string)v;
			}
			else
			{
				return "<invalid type>";
			}
		}

		public static string VarRefValToStr(IOnlineVarRef varRef)
		{
			return varRef.Value.ToString();
		}

		public static string VarRefValToStrAndHex(IOnlineVarRef varRef)
		{
			// The unboxing cast needs a UInt32 value, and any other type throws. For example, 255
			// formats as "255 [16#000000FF]".
			return string.Format("{0} [16#{0:X8}]", (UInt32)varRef.Value);
		}

		public static Func<IOnlineVarRef, string> StateFilter(Func<IOnlineVarRef, string> h)
		{
			return delegate (IOnlineVarRef varRef)
			{
				// When the state is not Normal, the wrapped formatter is not called, so it never
				// reads a value in that state. The state's enum name is shown in angle brackets
				// instead.
				return (varRef.State == VarRefState.Normal) ? h(varRef) : string.Format("<{0}>", varRef.State);
			};
		}
	}

}
