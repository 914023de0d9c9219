/*
 * Chart results of a script run: each widget holds a names array and a values array, and each
 * subclass fixes Type to a constant equal to its own class name so the chart kind can be told
 * apart.
 */
using Newtonsoft.Json;

namespace GatewayCommon.Models.Jscript {

	public abstract class JSEP_Widget : AJSE_Result {

		[JsonProperty(PropertyName = "names")]
		public string[] Names { get; set; }

		[JsonProperty(PropertyName = "values")]
		public object[] Values { get; set; }

		/// <summary>
		/// Carries no JsonProperty, so it is written under the key "Type".
		/// </summary>
		public abstract string Type { get; }
	}

	public class JSEP_WidgetBarChart : JSEP_Widget {

		public const string TYPE = "JSEP_WidgetBarChart";
		public override string Type => TYPE;
	}

	public class JSEP_WidgetPieChart : JSEP_Widget {

		public const string TYPE = "JSEP_WidgetPieChart";
		public override string Type => TYPE;
	}

	public class JSEP_WidgetLineChart : JSEP_Widget {

		public const string TYPE = "JSEP_WidgetLineChart";
		public override string Type => TYPE;
	}
}
