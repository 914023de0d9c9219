using System;

namespace GatewayCommon
{
    public class SageConst
    {
        /// <summary>
        /// Object model constant for Compta default entity : Invoice date
        /// </summary>
        public const string OmField_InvoiceDate = "OMFIELD_INVOICEDATE";

        /// <summary>
        /// Object model constant for Compta default entity : Due date
        /// </summary>
        public const string OmField_DueDate = "OMFIELD_DUEDATE";

        /// <summary>
        /// Object model constant for Compta default entity : Currency
        /// </summary>
        public const string OmField_Currency = "OMFIELD_CURRENCY";

        /// <summary>
        /// Object model constant for Compta default entity: Invoice number
        /// </summary>
        public const string OmField_InvoiceNumber = "OMFIELD_INVOICENUMBER";

        /// <summary>
        /// Object model constant for Compta default entity : Piece number
        /// </summary>
        public const string OmField_PieceNumber = "OMFIELD_PIECENUMBER";

        /// <summary>
        /// Object model constant for Compta default entity : Reference
        /// </summary>
        public const string OmField_Reference = "OMFIELD_REFERENCE";

        /// <summary>
        /// Object model constant for Compta default entity : Media
        /// </summary>
        public const string OmField_Media = "OMFIELD_MEDIA";

        /// <summary>
        /// Object model constant for Compta default entity : Taxe (code sage)
        /// </summary>
        public const string OmField_Taxe = "OMFIELD_TAXE";

        /// <summary>
        /// Object model constant for Compta default entity : type of maturity (1 compte, 2 tiers or 3 paymode in which maturity are managed)
        /// </summary>
        public const string OmField_PayMode = "OMFIELD_PAYMODE";

        /// <summary>
        /// Object model constant for generic entity : extra field name
        /// </summary>
        public const string InfoLibreSage1 = "Infolibresage1";

        /// <summary>
        /// Object model constant for generic entity : extra field name
        /// </summary>
        public const string InfoLibreSage2 = "Infolibresage2";

        /// <summary>
        /// Constant use to identify a direct link in the config.xml file
        /// </summary>
        public const string DirectLinkAccountTaxe = "DIRECT_LINK_ACCOUNT_TAXE";
        public const string OmField_Regularization_StartDate = "OMFIELD_REGULARIZATION_STARTDATE";
        public const string OmField_Regularization_EndDate = "OMFIELD_REGULARIZATION_ENDDATE";

        /// <summary>
        /// Field taxCode max length
        /// </summary>
        public const int VatCodeMaxLength = 5;

        /// <summary>
        /// Field fieldRef max length
        /// </summary>
        public const int FieldRefMaxLength = 17;

        /// <summary>
        /// Field invoice number max length
        /// </summary>
        public const int FieldInvoiceNumMaxLength = 17;

        public const string VentilatedByPlan = "VentilatedByPlan";

        /// <summary>
        /// Constant for date format 
        /// </summary>
        public const string DateFormat = "dd/MM/yyyy";

        public const string MediaOrigin = "com.openbee.scan";

        public const double DecimalAcceptableGap = 0.01;
    }
}
