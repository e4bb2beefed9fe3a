/*
 * Builds a single shared table, once per program run, that maps fixed names to QS2Resource
 * descriptions, and hands out the names meant for listing. A static constructor fills the table
 * before any member of the class is first used, so readers of the table or of the name list never
 * see it without these entries. Entries take a few shapes: integer scalars, vector entries built
 * with oArray.vector, and many integer constants marked with oAccessTypes.constant.
 * getSystemVariableNames reads the same table, hides every key that begins with an underscore and
 * returns the rest with a "$" in front.
 */
using System;
using System.Collections.Generic;
using QuickBuilder.ProjectResources;

namespace QuickBuilder.QS
{
	/// <summary>
	/// The class declares no instance members, so every use goes through the static field system
	/// and the static property, and all callers in the process share one table.
	/// </summary>
	public class QS4SystemVariables
	{		
		/// <summary>
		/// This field is public, static and writable, so any code can add, replace or remove
		/// entries, and every later caller sees the change, including getSystemVariableNames. The
		/// initializer here creates an empty dictionary, which the static constructor then replaces
		/// with a fresh one before filling it, so the entries live only in that second instance.
		/// Keys use the default case-sensitive ordinal string comparer, so "tasktimer" would not
		/// find "TASKTIMER".
		/// </summary>
		public static Dictionary<string, QS2Resource> system = new Dictionary<string,QS2Resource>();

		/// <summary>
		/// Despite its verb-like name this is a read-only property, not a method, so callers write
		/// getSystemVariableNames without parentheses. Each read walks the table anew and returns a
		/// new array, so later changes to system show up in the next read, and callers may alter
		/// the returned array without touching the table. Example: the keys "TASKTIMER" and
		/// "_DELAYTIMER" yield one element, "$TASKTIMER". The order follows the dictionary's
		/// enumeration, which Dictionary does not promise to match insertion order.
		/// </summary>
		public static String[] getSystemVariableNames
		{
			get
			{
				// The names are collected in a list because the number of visible keys is not
				// known until the loop ends.
				List<string> slist = new List<string>();

				foreach (string varname in system.Keys)
				{
					// Keys starting with an underscore, such as "_RETURNVALUE" and "_EVENTENABLE",
					// stay in the table for lookups by name but are left out of the returned
					// names. The test looks only at the first character, so an underscore later in
					// a key has no effect here.
					if (!varname.StartsWith("_"))
					{
						// The "$" prefix is added only to the returned string, and the table key
						// itself has none, so a caller that takes a name from this list must strip
						// the "$" before using it as a key in system.
						slist.Add("$" + varname);
					}
				}
				// With an empty table, or one whose keys all start with an underscore, this
				// returns an empty array rather than null.
				return slist.ToArray();
			}
		}

		/// <summary>
		/// The runtime runs this once, before the first access to system or getSystemVariableNames,
		/// and threads racing on that first access wait for it to finish. Every entry is written
		/// through the indexer rather than Add, so if a name were written twice, the later value
		/// would replace the earlier one without an exception. If any QS2Resource constructor here
		/// throws, the type fails to initialize and every later use of the class throws
		/// TypeInitializationException.
		/// </summary>
		static QS4SystemVariables()
		{
			// This replaces the dictionary made by the field initializer, so the table starts
			// empty here whatever that initializer held.
			system = new Dictionary<string, QS2Resource>();
			// Scalar entries use the two-argument QS2Resource overload with a type and a number,
			// and the entries in this first block carry negative numbers that differ from one
			// entry to the next.
			system["TASKTIMER"]	              = new QS2Resource(ResourceObjectNode.oType.@int, -1);
			// The leading underscore hides this entry from getSystemVariableNames while leaving it
			// reachable by name in system.
			system["_DELAYTIMER"]	              = new QS2Resource(ResourceObjectNode.oType.@int, -2);
			// _RETURNVALUE and _EVENTENABLE carry the same number, 36010, which is positive,
			// unlike the numbers of the scalar and vector entries around them. Code that looks up
			// an entry by number rather than by name cannot tell these two apart.
			system["_RETURNVALUE"]                = new QS2Resource(ResourceObjectNode.oType.@int, 36010);
			system["_EVENTENABLE"]                = new QS2Resource(ResourceObjectNode.oType.@int, 36010);
			// Vector entries use the three-argument overload with oArray.vector in the middle.
			// DINPUTS, DOUTPUTS, REGISTERS, CBITS, CVARS and AXISMAP are built this way, each with
			// its own negative number.
			system["DINPUTS"]	              = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oArray.vector, -3);
			system["DOUTPUTS"]                    = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oArray.vector, -4);
			system["REGISTERS"]	              = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oArray.vector, -5);
			system["TRIGGER"]	              = new QS2Resource(ResourceObjectNode.oType.@int, -6);
			// CBITS is the only entry in the table whose type is oType.boolean, and every other
			// entry uses oType.@int.
			system["CBITS"]	                      = new QS2Resource(ResourceObjectNode.oType.boolean, ResourceObjectNode.oArray.vector, -7);
			system["CVARS"]	                      = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oArray.vector, -8);
			system["CURRENT_TASKPRIORITYLEVEL"]   = new QS2Resource(ResourceObjectNode.oType.@int, -10);
			system["TASKPRIORITY"]                = new QS2Resource(ResourceObjectNode.oType.@int, -11);
			system["TASKHANDLE"]                  = new QS2Resource(ResourceObjectNode.oType.@int, -12);
			system["AXISMAP"]       = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oArray.vector, -13);
			// From here to the end, each entry uses the overload that takes oAccessTypes.constant.
			// Within the PROP_BACNET group, the numbers rise in the order written and none
			// repeats, from 0 here up to 65008, so a lookup by number inside this group finds at
			// most one name.
			system["PROP_BACNET_DEVICE_NAME"]     = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 0);
			system["PROP_BACNET_ALARM_VALUE"]     = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 6);
			system["PROP_BACNET_APDU_TIMEOUT"]    = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 11);
			system["PROP_BACNET_BIAS"]            = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 14);
			system["PROP_BACNET_COV_INCREMENT"]   = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 22);
			system["PROP_BACNET_DEADBAND"]        = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 25);
			system["PROP_BACNET_DERIVATIVE_CONSTANT"] = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 26);
			system["PROP_BACNET_DESCRIPTION"]         = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 28);
			system["PROP_BACNET_ERROR_LIMIT"]         = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 34);
			system["PROP_BACNET_FEEDBACK_VALUE"]      = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 40);
			system["PROP_BACNET_HIGH_LIMIT"]          = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 45);
			system["PROP_BACNET_INTEGRAL_CONSTANT"]   = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 49);
			system["PROP_BACNET_LIMIT_ENABLE"]        = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 52);
			system["PROP_BACNET_LOCAL_DATE"]          = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 56);
			system["PROP_BACNET_LOCAL_TIME"]          = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 57);
			system["PROP_BACNET_LOCATION"]            = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 58);
			system["PROP_BACNET_LOW_LIMIT"]           = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 59);
			system["PROP_BACNET_MAXIMUM_OUTPUT"]      = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 61);
			system["PROP_BACNET_MAX_PRES_VALUE"]      = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 65);
			system["PROP_BACNET_MINIMUM_OFF_TIME"]    = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 66);
			// This key has two underscores after BACNET, and keys are matched exactly, so a script
			// must spell it that way. It still appears in getSystemVariableNames because its first
			// character is not an underscore.
			system["PROP_BACNET__MINIMUM_ON_TIME"]    = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 67);
			system["PROP_BACNET_MINIMUM_OUTPUT"]      = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 68);
			system["PROP_BACNET_MIN_PRES_VALUE"]      = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 69);
			system["PROP_BACNET_MODEL_NAME"]          = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 70);
			system["PROP_BACNET_OBJECT_IDENTIFIER"]   = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 75);
			system["PROP_BACNET_OBJECT_NAME"]         = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 77);
			system["PROP_BACNET_OBJECT_PROPERTY_REFERENCE"] = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 78);
			system["PROP_BACNET_OBJECT_TYPE"]         = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 79);
			system["PROP_BACNET_OUT_OF_SERVICE"]      = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 81);
			system["PROP_BACNET_OUTPUT_UNITS"]        = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 82);
			system["PROP_BACNET_POLARITY"]            = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 84);
			system["PROP_BACNET_PRESENT_VALUE"]       = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 85);
			system["PROP_BACNET_PRIORITY"]            = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 86);
			system["PROP_BACNET_PROGRAM_STATE"]       = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 92);
			system["PROP_BACNET_PROPORTIONAL_CONSTANT"] = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 93);
			system["PROP_BACNET_RELIABILITY"]         = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 103);
			system["PROP_BACNET_RELINQUISH_DEFAULT"]  = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 104);
			system["PROP_BACNET_RESOLUTION"]          = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 106);
			system["PROP_BACNET_SETPOINT"]            = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 108);
			system["PROP_BACNET_SETPOINT_REFERENCE"]  = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 109);
			system["PROP_BACNET_STATUS_FLAGS"]        = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 111);
			system["PROP_BACNET_SYSTEM_STATUS"]       = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 112);
			system["PROP_BACNET_TIME_DELAY"]          = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 113);
			system["PROP_BACNET_UNITS"]               = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 117);
			system["PROP_BACNET_UPDATE_INTERVAL"]     = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 118);
			system["PROP_BACNET_AVERAGE_VALUE"]       = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 125);
			system["PROP_BACNET_ENABLE"]              = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 133);
			system["PROP_BACNET_MAXIMUM_VALUE"]       = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 135);
			system["PROP_BACNET_MINIMUM_VALUE"]       = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 136);
			system["PROP_BACNET_VARIANCE_VALUE"]      = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 151);
			system["PROP_BACNET_SETTING"]             = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 162);
			system["PROP_BACNET_SILENCED"]            = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 163);
			system["PROP_BACNET_TRACKING_VALUE"]      = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 164);
			system["PROP_BACNET_ADJUST_VALUE"]        = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 176);
			system["PROP_BACNET_COUNT"]               = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 177);
			system["PROP_BACNET_COUNT_BEFORE_CHANGE"] = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 178);
			// This value is distinct from PROP_BACNET_SCALE below. The table keys on name, so both
			// entries are kept and each resolves to its own number.
			system["PROP_BACNET_INPUT_REFERENCE"]     = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 181);
			system["PROP_BACNET_PRESCALE"]            = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 185);
			system["PROP_BACNET_PULSE_RATE"]          = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 186);
			system["PROP_BACNET_SCALE"]               = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 187);
			system["PROP_BACNET_SCALE_FACTOR"]        = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 188);
			system["PROP_BACNET_VALUE_SET"]           = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 191);
			system["PROP_BACNET_LIGHTING_COMMAND"]    = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 224);
			system["PROP_BACNET_LIGHTING_COMMAND_PRIORITY"] = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 225);
			system["PROP_BACNET_ALARM_STATE"]         = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 226);
			system["PROP_BACNET_DOOR_EXTENDED_PULSE_TIME"] = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 227);
			system["PROP_BACNET_DOOR_OPEN_TOO_LONG_TME"]   = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 229);
			system["PROP_BACNET_DOOR_PULSE_TIME"]          = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 230);
			system["PROP_BACNET_DOOR_STATUS"]              = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 231);
			system["PROP_BACNET_DOOR_UNLOCK_DELAY_TIME"]   = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 232);
			system["PROP_BACNET_LOCK_STATUS"]              = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 233);
			system["PROP_BACNET_SECURED_STATUS"]           = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 235);
			system["PROP_BACNET_OFF_DELAY"]                = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 236);
			system["PROP_BACNET_ON_DELAY"]                 = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 237);
			system["PROP_BACNET_POWER"]                    = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 238);
			system["PROP_BACNET_POWER_ON_VALUE"]           = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 239);
			system["PROP_BACNET_PROGRESS_VALUE"]           = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 240);
			system["PROP_BACNET_RAMP_RATE"]                = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 241);
			system["PROP_BACNET_STEP_INCREMENT"]           = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 242);
			system["PROP_BACNET_SYSTEM_FAILURE_VALUE"]     = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 243);
			system["PROP_BACNET_ABSENTEE_LIMIT"]           = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 244);
			system["PROP_BACNET_ACCESS_DOORS"]             = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 246);
			// The last nine PROP_BACNET entries use 65000 through 65008, one apart and far above
			// every other number in the group, so any ordering by number places them after all the
			// lower entries.
			system["PROP_BACNET_TELBEZO_DEVICE_NAME"]		   = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 65000);
			system["PROP_BACNET_TELBEZO_OBJECT_NAME"]          = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 65001);
			system["PROP_BACNET_TELBEZO_OBJECT_TYPE"]          = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 65002);
			system["PROP_BACNET_TELBEZO_DEVICE_INSTANCE"]      = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 65003);
			system["PROP_BACNET_TELBEZO_OBJECT_INSTANCE"]      = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 65004);
			system["PROP_BACNET_TELBEZO_LAST_READ_ERROR"]      = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 65005);
			system["PROP_BACNET_TELBEZO_LAST_WRITE_ERROR"]     = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 65006);
            system["PROP_BACNET_TELBEZO_OBJECT_PRIORITY"] = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 65007);
            system["PROP_BACNET_TELBEZO_SYSTEM_STATUS"] = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 65008);
                                                                                                                                              
			// The OBJECT_BACNET entries start again at 0, so their numbers overlap the PROP_BACNET
			// ones. For example, OBJECT_BACNET_ANALOG_INPUT and PROP_BACNET_DEVICE_NAME both hold
			// 0, and OBJECT_BACNET_CALENDAR and PROP_BACNET_ALARM_VALUE both hold 6. Only the name
			// shows which group an entry belongs to, so a reverse lookup from number to name
			// across the whole table can return more than one match.
			system["OBJECT_BACNET_ANALOG_INPUT"]              = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 0);
			system["OBJECT_BACNET_ANALOG_OUTPUT"]             = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 1);
			system["OBJECT_BACNET_ANALOG_VALUE"]              = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 2);
			system["OBJECT_BACNET_BINARY_INPUT"]              = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 3);
			system["OBJECT_BACNET_BINARY_OUTPUT"]             = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 4);
			system["OBJECT_BACNET_BINARY_VALUE"]              = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 5);
			system["OBJECT_BACNET_CALENDAR"]                  = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 6);
			system["OBJECT_BACNET_COMMAND"]                   = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 7);
			system["OBJECT_BACNET_DEVICE"]                    = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 8);
			system["OBJECT_BACNET_EVENT_ENROLLMENT"]          = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 9);
			system["OBJECT_BACNET_FILE"]                      = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 10);
			system["OBJECT_BACNET_GROUP"]                     = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 11);
			system["OBJECT_BACNET_LOOP"]                      = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 12);
			system["OBJECT_BACNET_MULTI_STATE_INPUT"]         = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 13);
			system["OBJECT_BACNET_MULTI_STATE_OUTPUT"]        = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 14);
			system["OBJECT_BACNET_NOTIFICATION_CLASS"]        = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 15);
			system["OBJECT_BACNET_PROGRAM"]                   = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 16);
			system["OBJECT_BACNET_SCHEDULE"]                  = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 17);
			system["OBJECT_BACNET_AVERAGING"]                 = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 18);
			system["OBJECT_BACNET_MULTI_STATE_VALUE"]         = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 19);
			// OBJECT_BACNET_TRENDLOG has no underscore between TREND and LOG, while
			// OBJECT_BACNET_TREND_LOG_MULTIPLE has one. Exact key matching means a script must use
			// each spelling as written.
			system["OBJECT_BACNET_TRENDLOG"]                  = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 20);
			system["OBJECT_BACNET_LIFE_SAFETY_POINT"]         = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 21);
			system["OBJECT_BACNET_LIFE_SAFETY_ZONE"]          = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 22);
			system["OBJECT_BACNET_ACCUMULATOR"]               = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 23);
			system["OBJECT_BACNET_PULSE_CONVERTER"]           = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 24);
			system["OBJECT_BACNET_EVENT_LOG"]                 = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 25);
			system["OBJECT_BACNET_GLOBAL_GROUP"]              = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 26);
			system["OBJECT_BACNET_TREND_LOG_MULTIPLE"]        = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 27);
			system["OBJECT_BACNET_LOAD_CONTROL"]              = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 28);
			system["OBJECT_BACNET_STRUCTURED_VIEW"]           = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 29);
			system["OBJECT_BACNET_ACCESS_DOOR"]               = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 30);
			system["OBJECT_BACNET_LIGHTING_OUTPUT"]           = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 31);
			system["OBJECT_BACNET_ACCESS_CREDENTIAL"]         = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 32);
			system["OBJECT_BACNET_ACCESS_POINT"]              = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 33);
			system["OBJECT_BACNET_ACCESS_RIGHTS"]             = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 34);
			system["OBJECT_BACNET_ACCESS_USER"]               = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 35);
			system["OBJECT_BACNET_ACCESS_ZONE"]               = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 36);
			system["OBJECT_BACNET_CREDENTIAL_DATA_INPUT"]     = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 37);
			system["OBJECT_BACNET_NETWORK_SECURITY"]          = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 38);
			system["OBJECT_BACNET_BITSTRING_VALUE"]           = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 39);
			system["OBJECT_BACNET_CHARACTERSTRING_VALUE"]	  = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 40);
			system["OBJECT_BACNET_DATE_PATTERN_VALUE"]        = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 41);
			system["OBJECT_BACNET_DATE_VALUE"]                = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 42);
			// The numbers step from 42 to 44 here, so the OBJECT_BACNET numbers do not form an
			// unbroken run. They cannot serve as positions in a list of these names.
			system["OBJECT_BACNET_DATETIME_VALUE"]            = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 44);
			system["OBJECT_BACNET_INTEGER_VALUE"]             = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 45);
			system["OBJECT_BACNET_LARGE_ANALOG_VALUE"]        = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 46);
			system["OBJECT_BACNET_OCTETSTRING_VALUE"]         = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 47);
			system["OBJECT_BACNET_POSITIVE_INTEGER_VALUE"]    = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 48);
			system["OBJECT_BACNET_TIME_PATTERN_VALUE"]        = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 49);
			// This is the final entry. When the constructor returns, no other code has yet read or
			// changed the table, so the first read of getSystemVariableNames gives exactly the
			// names written above, minus the three that start with an underscore, each with a "$"
			// in front.
			system["OBJECT_BACNET_TIME_VALUE"]                = new QS2Resource(ResourceObjectNode.oType.@int, ResourceObjectNode.oAccessTypes.constant, 50);
		}
	}
}
