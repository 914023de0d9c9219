/*
 * Collects the gateway's enumerations as types nested in one class, so code refers to them as
 * GatewayEnum.Name. Members without explicit values are numbered from 0 in declaration order, so
 * reordering them changes any stored or serialized numbers.
 */
using System.ComponentModel;

namespace GatewayCommon.Utility
{
    public class GatewayEnum
    {
        public enum ConnectionType
        {
            Initial,
            Lost,
            NoMessageReceived,
            Error,
            ByUser,
            ByServer,
            Exit
        };

        /// <summary>
        /// The values are explicit, so Success stays 1 and Error stays 0 whatever order the members
        /// are in.
        /// </summary>
        public enum HistoricItemStatus
        {
            Success = 1,
            Error = 0
        };

        public enum ImportType
        {
            ClientAccount,
            ChargeAccount,
            SupplierAccount,
            VATAccount,
            Journal,
            AnalyticalPlan,
            AnalyticVentilateGrid,
            FinancialPeriod,
            FreeInformation
        };

        public enum ExportStatus
        {
            Exported,
            ExportFailed
        };

        public enum RequestType
        {
            SQL,
            OMSageImport,
            OMSageExport,
            JScript,
            JScriptV2,
            UNDEFINED,
            SQL_CHECK_CONNECTION,
            DESTINATION_NOT_FOUND,
            FileDownload
        };

        public enum DBConnectionType
        {
            Odbc,
            Oledb
        };

        /// <summary>
        /// Numbering starts at 1, so default(ServerType) is 0 and matches no member. In
        /// GatewayDetails only Portal and Capture have folders. SERVICE gets null or an empty list
        /// there, but is saved and reloaded through the capture folder.
        /// </summary>
        public enum ServerType
        {
            Portal = 1,
            Capture = 2,
            SERVICE = 3
        }

        public enum JournalType
        {
            PURCHASE,
            SALES,
            BANK,
            PAYROLL,
            FUND,
            MISCELLANEOUS_OPERATION,
            ANOUVEAU,
            OTHER
        }

        public enum Meaning
        {
            DEBIT,
            CREDIT
        }


        public enum AnalyticalTypeValue
        {
            /// <summary>pourcentage</summary>
            PERCENT,
            /// <summary>reste</summary>
            REST,
            /// <summary>coefficient de repartition</summary>
            UNIT
        }

        public enum AccountType
        {
            /// <summary>
            /// Compte Tiers Fournisseur
            /// </summary>
            SupplierAccount,
            /// <summary>
            /// Compte Tiers Client
            /// </summary>
            ClientAccount,
            /// <summary>
            /// Compte Simple
            /// </summary>
            SimpleAccount,
            /// <summary>
            /// Compte de TVA
            /// </summary>
            VATAccount,
        }

        public enum AskedAction
        {
            Stop,
            Start,
            ReloadConfig,
            DeleteConfiguration
        }

        /// <summary>
        /// Each member carries a Description attribute holding a string that can be read through
        /// reflection. The explicit numbers keep each member's value fixed whatever the declaration
        /// order.
        /// </summary>
        public enum ProxyType
        {
            [Description("Gateway_TypeProxy_None")]
            None = 0,
            [Description("Gateway_TypeProxy_AutomaticProxy")]
            AutomaticProxy = 1,
            [Description("Gateway_TypeProxy_ManualProxy")]
            ManualProxy = 2
        }
    }
}
