/*
 * Financial period bounded by start and end dates held as longs; with no JSON attributes, keys
 * keep the property names.
 */
using GatewayCommon.Utility;
using Newtonsoft.Json;

namespace GatewayCommon.Models.Sage {
    public class FinancialPeriod {

        public long StartDate { get; set; }

        public long EndDate { get; set; }

        public FinancialPeriod(long startDate, long endDate) {
            this.StartDate = startDate;
            this.EndDate = endDate;
        }
        
    }
}
