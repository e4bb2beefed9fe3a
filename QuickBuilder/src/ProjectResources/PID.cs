/*
 * Describes the PID loop resource to the QS4 project model: a table of its exposed properties, two
 * properties naming the resources used for feedback and output, and the code fragments emitted for
 * it. The base class is given both tables at construction. Later, verifyProperties checks that the
 * two resource names are usable, and SpecialPropertiesInitialization and emitSpecialProperties
 * contribute generated code for them. getPropertiesWhichReferenceResource reports which of the two
 * refer to a given resource.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;

using QuickBuilder.QS;

namespace QuickBuilder.ProjectResources
{
	public class PID : IQS4Object
	{
		/// <summary>
		/// Each entry gives a name, a description, a value type and whether the property can be
		/// written, with an optional default and attributes. Read-only entries include error,
		/// integrator, output and the in_*_limit flags; the seven marked WatchWindowControl.Hide
		/// are error0, error1, pcount, first, iperiod, rate and subtick. Each low-limit default is
		/// the negation of its matching high-limit default, 1e+38.
		/// </summary>
		public static readonly QS4Property[] _QS4Properties = {
		new QS4Property		( "mode",						"PID operating mode",										oType.@int,		IsReadOnly: false )
	,	new QS4Property		( "kp",							"PID Proportional gain",									oType.float64,	IsReadOnly: false )
	,	new QS4Property		( "ki",							"PID Integral gain",										oType.float64,	IsReadOnly: false )
	,	new QS4Property		( "kd",							"PID Derivative gain",										oType.float64,	IsReadOnly: false )
	,	new QS4Property		( "kff",						"PID Feed-Forward gain",									oType.float64,	IsReadOnly: false )
	,	new QS4Property		( "manual_feedback",			"PID manual feedback input",								oType.float64,	IsReadOnly: false )
	,	new QS4Property		( "output_hilimit",				"PID output high limit",									oType.float64,	IsReadOnly: false,	DefaultValue: 1e+38 )
	,	new QS4Property		( "output_lolimit",				"PID output low limit",										oType.float64,	IsReadOnly: false,	DefaultValue: -1e+38 )
	,	new QS4Property		( "setpoint",					"PID setpoint",												oType.float64,	IsReadOnly: false )
	,	new QS4Property		( "setpoint_rate",				"PID setpoint rate",										oType.float64,	IsReadOnly: false,	DefaultValue: 1e+38 )
	,	new QS4Property		( "setpoint_rate_adjusted",		"PID setpoint adjusted for rate",							oType.float64,	IsReadOnly: true )
	,	new QS4Property		( "feedback",					"PID feedback",												oType.float64,	IsReadOnly: true )
	,	new QS4Property		( "error",						"PID error(n)",												oType.float64,	IsReadOnly: true )
	,	new QS4Property		( "error0",						"PID error(n-1)",											oType.float64,	IsReadOnly: true,	Attributes: new Attribute [] { WatchWindowControl.Hide } )
	,	new QS4Property		( "error1",						"PID error(n-2)",											oType.float64,	IsReadOnly: true,	Attributes: new Attribute [] { WatchWindowControl.Hide } )
	,	new QS4Property		( "integrator",					"PID integrator",											oType.float64,	IsReadOnly: true )
	,	new QS4Property		( "output",						"PID output",												oType.float64,	IsReadOnly: true )
	,	new QS4Property		( "use_manual_feedback",		"use manual_feedback property (updated by your program) instead of resource_feedback", oType.@int,	IsReadOnly: false )
	,	new QS4Property		( "pcount",						"PID processed loop counter, incremented once each time invoked.",	oType.@int,	IsReadOnly: true,	Attributes: new Attribute [] { WatchWindowControl.Hide } )
	,	new QS4Property		( "first",						"PID initialization flag",									oType.@int,		IsReadOnly: true,	Attributes: new Attribute [] { WatchWindowControl.Hide } )
	,	new QS4Property		( "period",						"PID period (s)",											oType.float64,	IsReadOnly: true )
	,	new QS4Property		( "iperiod",					"PID intermediate period (s)",								oType.float64,	IsReadOnly: true,	Attributes: new Attribute [] { WatchWindowControl.Hide } )
	,	new QS4Property		( "rate",						"PID rate (Hz), 1/period",									oType.float64,	IsReadOnly: true,	Attributes: new Attribute [] { WatchWindowControl.Hide } )
	,	new QS4Property		( "error_deadband",				"PID error deadband, if abs(error) < deadband then error = 0",	oType.float64,	IsReadOnly: false,	DefaultValue: 0.0 )
	,	new QS4Property		( "setpoint_lolimit",			"PID setpoint low limit",									oType.float64,	IsReadOnly: false,	DefaultValue: -1e+38 )
	,	new QS4Property		( "setpoint_hilimit",			"PID setpoint high limit",									oType.float64,	IsReadOnly: false,	DefaultValue: 1e+38 )
	,	new QS4Property		( "feedback_lolimit",			"PID feedback low limit",									oType.float64,	IsReadOnly: false,	DefaultValue: -1e+38 )
	,	new QS4Property		( "feedback_hilimit",			"PID feedback high limit",									oType.float64,	IsReadOnly: false,	DefaultValue: 1e+38 )
	,	new QS4Property		( "error_lolimit",				"PID error low limit",										oType.float64,	IsReadOnly: false,	DefaultValue: -1e+38 )
	,	new QS4Property		( "error_hilimit",				"PID error high limit",										oType.float64,	IsReadOnly: false,	DefaultValue: 1e+38 )
	,	new QS4Property		( "in_setpoint_limit",			"PID setpoint limit is active",								oType.@int,		IsReadOnly: true )
	,	new QS4Property		( "in_feedback_limit",			"PID feedback limit is active",								oType.@int,		IsReadOnly: true )
	,	new QS4Property		( "in_error_limit",				"PID error limit is active",								oType.@int,		IsReadOnly: true )
	,	new QS4Property		( "in_output_limit",			"PID output limit is active",								oType.@int,		IsReadOnly: true )
	,	new QS4Property		( "subtick",					"PID subtick",												oType.@int,		IsReadOnly: true,	Attributes: new Attribute [] { WatchWindowControl.Hide } )
	,	new QS4Property		( "tick_multiplier",			"PID tick multiplier, number of PID system ticks to wait before run PID loop. Register 9989 is the PID tick rate with a default of 60ms total and minimum of 10ms per analog board.", oType.@int,		IsReadOnly: false,	DefaultValue: 1.0 )
	,	new QS4Property		( "output_scale",				"PID output post scaler, output = calculated output * output_scale", oType.float64,	IsReadOnly: false,	DefaultValue: 1.0 )
	,   new QS4Property		( "integrator_unwind_constant","PID Integrator unwind constant multiplied against Integrator when output outside limit window.", oType.float64, IsReadOnly: false, DefaultValue:.99)
	,	new QS4Property		( "derivative_form",			"PID algorithm should be followed by an additional derivative", oType.@int,false)
	,	new QS4Property		( "enabled",					"PID enable/disable flag",									oType.@int,		IsReadOnly: false,	DefaultValue: 1 )
	,	new QS4Property		( "offset",						"PID offset (pre-scale)",									oType.float64,	IsReadOnly: false,	DefaultValue: 0.0 )
			
		};
		
		/// <summary>
		/// Both internal properties hold resource names as strings, shown under "Object Properties"
		/// with an empty default and converted through IQS4ResourceConverter. Their filters differ:
		/// feedback accepts any float resource, output only a writeable float, and verifyProperties
		/// checks this again.
		/// </summary>
		static readonly global::Util.PropertySpec [] _QS4InternalProperties = {
		
			new global::Util.PropertySpec((Attribute)ResourceObjectFilterAttribute.AnyFloat,			"resource_feedback",	typeof(System.String),	"Object Properties", "resource used for feedback",	"",		typeof(System.ComponentModel.Design.CollectionEditor), typeof(IQS4ResourceConverter) )
		,	new global::Util.PropertySpec((Attribute)ResourceObjectFilterAttribute.WriteableFloat,		"resource_output",		typeof(System.String),	"Object Properties", "resource used for output",	"",		typeof(System.ComponentModel.Design.CollectionEditor), typeof(IQS4ResourceConverter) )
				
		};

		/// <summary>
		/// Both static tables go to the base constructor; the members below then read the two
		/// resource names back from its properties dictionary.
		/// </summary>
		public PID() : base( _QS4Properties, _QS4InternalProperties ) {}
		
		public override int IconIndex { get { return 55; } }
		                        
        public override string TypeName { get { return "PID"; } }

		/// <summary>
		/// Every flex property name maps to oType.any, whatever string is passed.
		/// </summary>
		public override oType typeForFlexProperty( string prop ) { return oType.any; }

		public override string SpecialPropertiesInitialization
		{
			get
			{
				// The as string casts give null when the stored value is not a string, and that
				// null is passed on to lookupInitialization. The two results are joined feedback
				// first, so the generated initialization keeps that order.
				string propFeedback = properties["resource_feedback"] as string;
				string propOutput = properties["resource_output"] as string;
				return lookupInitialization( propFeedback ) + lookupInitialization( propOutput );
			}
		}

		public override void emitSpecialProperties( List<string> code, oType flex )
		{
			// Appends four tab-indented declarations, a short and a void pointer for each of the
			// two resources, to the caller's list in the order shown.
			code.Add("\tshort _RF_ptr;");
			code.Add("\tvoid* _RF;");
			code.Add("\tshort _RO_ptr;");
			code.Add("\tvoid* _RO;");
		}
		
		public override bool verifyProperties()
		{
			// Both checks always run, so a project with two bad names gets two errors in
			// QS4ErrorDS.Instance rather than one; the result is true only when both names pass.
			bool goodData = true;

			if ( !( verifyExpression( properties["resource_feedback"] as string, oType.float64, false )))
			{
				QS4ErrorDS.Instance.addError(new QS4ErrorInfo( this, QS4ErrorType.error, "'resource_feedback' must be set to the name of a floating-point resource"));
				goodData = false;
			}
			
			// Unlike the feedback check, this call passes true, matching the error text that asks
			// for a writeable resource.
			if ( !( verifyExpression( properties["resource_output"] as string, oType.float64, true )))
			{
				QS4ErrorDS.Instance.addError(new QS4ErrorInfo( this, QS4ErrorType.error, "'resource_output' must be set to the name of a writeable floating-point resource"));
				goodData = false;
			}
					
			return goodData;
		}

		public override string[] getPropertiesWhichReferenceResource( string name )
		{
			// Only the two resource-name properties are searched; the numeric properties in
			// _QS4Properties are never checked for references to name.
			return checkPropertiesForResourceUse( name, new string [] { "resource_feedback", "resource_output" } );  
		}
	}

};
