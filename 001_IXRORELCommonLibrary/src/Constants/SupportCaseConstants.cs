/*
 * Constants for creating support cases and uploading attachments. They hold two sets of endpoint
 * addresses, token values, client identifiers for a token request, attachment names, case subjects
 * and product identifiers.
 */
namespace IXROREL.CommonLibrary.Constants
{
    public static class SupportCaseConstants
    {
        /// <summary>
        /// Create Case URL
        /// </summary>
        public const string CaseCreateUrl = @"https://case-proxy.example/eip-m2s-svc-graphicsapi-passthrough/v1/graphicsapi/supportapi/services/apexrest/v1.0/createcase";

        public const string CreateCase_Token = "<CREATE_CASE_TOKEN>";

        /// <summary>
        /// Case Activity URL
        /// </summary>
        public const string CaseActivityUrl = @"https://case-proxy.example/eip-m2s-svc-caseactivity/v1/services/caseactivity";

        public const string UploadAttachment_Token = "<UPLOAD_ATTACHMENT_TOKEN>";

        public const string CaseCreateNewURL = @"https://support-api.example/m2r/v1/graphics/case/requests";

        public const string CaseActivityNewURL = @"https://support-api.example/m2r/v1/graphics/case/activity-details";

        public const string TokenUrl = @"https://support-api.example/v1/auth/token";

        public const string ClientId = "<CLIENT_ID>";
        public const string ClientInfo = "<CLIENT_SECRET>";
        /// <summary>
        /// This is the grant_type value that OAuth 2.0 defines for the client credentials flow.
        /// </summary>
        public const string ClientCredentials = "client_credentials";
        /// <summary>
        /// Display names for the two attachment kinds: a diagnostic report and a log file.
        /// </summary>
        public const string FileattachmentName = "Diagnostic Report";
        public const string LogFileattachmentName = "Log File";
        public const string CaseSubject = "IGCC Case";
        public const string IGCCEasterEggCaseSubject = "IGCCEasterEgg Case";
        /// <summary>
        /// These identifiers are stored as strings, not numbers.
        /// </summary>
        public const string ProductNodeId = "7264";
        public const string ProductEPMId = "80939";
        public const string APIOrigin = "Graphics";
        public const string TextType = "txt";
        public const string NoEndPoint = "No listener for endpoint";
    }
}
