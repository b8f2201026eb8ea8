/*
 * A strongly typed IPP status code: a short compared by value, with named instances for known
 * codes, a table of their symbolic names, and range checks that classify any code, named or not.
 * The classes follow the high byte: 0x00xx is successful, 0x01xx informational, 0x03xx
 * redirection, 0x04xx client error and 0x05xx server error.
 */
using System.Collections.Generic;

namespace FenriVo.Ipp.Codec;

public sealed class StatusCode : StrongEquatableType<short>
{
    /// <summary>
    /// Codes 0 to 2 are the named successes, but IsSuccessful covers the whole 0–255 block.
    /// </summary>
    public static readonly StatusCode SuccessfulOk = new StatusCode(0);

    public static readonly StatusCode SuccessfulOkIgnoredOrSubstitutedAttributes = new StatusCode(1);

    public static readonly StatusCode SuccessfulOkConflictingAttributes = new StatusCode(2);

    /// <summary>
    /// 1024 is 0x0400, the start of the client-error range; the named client codes run up to 1042
    /// (0x0412).
    /// </summary>
    public static readonly StatusCode ClientErrorBadRequest = new StatusCode(1024);

    public static readonly StatusCode ClientErrorForbidden = new StatusCode(1025);

    public static readonly StatusCode ClientErrorNotAuthenticated = new StatusCode(1026);

    public static readonly StatusCode ClientErrorNotAuthorized = new StatusCode(1027);

    public static readonly StatusCode ClientErrorNotPossible = new StatusCode(1028);

    public static readonly StatusCode ClientErrorTimeout = new StatusCode(1029);

    public static readonly StatusCode ClientErrorNotFound = new StatusCode(1030);

    public static readonly StatusCode ClientErrorGone = new StatusCode(1031);

    public static readonly StatusCode ClientErrorRequestEntityTooLarge = new StatusCode(1032);

    public static readonly StatusCode ClientErrorRequestValueTooLong = new StatusCode(1033);

    public static readonly StatusCode ClientErrorDocumentFormatNotSupported = new StatusCode(1034);

    public static readonly StatusCode ClientErrorAttributesOrValuesNotSupported = new StatusCode(1035);

    public static readonly StatusCode ClientErrorUriSchemeNotSupported = new StatusCode(1036);

    public static readonly StatusCode ClientErrorCharsetNotSupported = new StatusCode(1037);

    public static readonly StatusCode ClientErrorConflictingAttributes = new StatusCode(1038);

    public static readonly StatusCode ClientErrorCompressionNotSupported = new StatusCode(1039);

    public static readonly StatusCode ClientErrorCompressionError = new StatusCode(1040);

    public static readonly StatusCode ClientErrorDocumentFormatError = new StatusCode(1041);

    public static readonly StatusCode ClientErrorDocumentAccessError = new StatusCode(1042);

    /// <summary>
    /// 1280 is 0x0500, the start of the server-error range.
    /// </summary>
    public static readonly StatusCode ServerErrorInternalError = new StatusCode(1280);

    public static readonly StatusCode ServerErrorOperationNotSupported = new StatusCode(1281);

    public static readonly StatusCode ServerErrorServiceUnavailable = new StatusCode(1282);

    public static readonly StatusCode ServerErrorVersionNotSupported = new StatusCode(1283);

    public static readonly StatusCode ServerErrorDeviceError = new StatusCode(1284);

    public static readonly StatusCode ServerErrorTemporaryError = new StatusCode(1285);

    public static readonly StatusCode ServerErrorNotAcceptingJobs = new StatusCode(1286);

    public static readonly StatusCode ServerErrorBusy = new StatusCode(1287);

    public static readonly StatusCode ServerErrorJobCancelled = new StatusCode(1288);

    public static readonly StatusCode ServerErrorMultipleDocumentsNotSupported = new StatusCode(1289);

    /// <summary>
    /// As in OperationId, this table must follow the named instances so that its keys are already
    /// set when it is built. The job-cancelled entry is spelled server-error-job-canceled, and that
    /// is the text ToString returns.
    /// </summary>
    private static readonly IReadOnlyDictionary<StatusCode, string> SymbolicValues = new Dictionary<StatusCode, string>
    {
        { SuccessfulOk, "successful-ok" },
        { SuccessfulOkIgnoredOrSubstitutedAttributes, "successful-ok-ignored-or-substituted-attributes" },
        { SuccessfulOkConflictingAttributes, $"successful-ok-conflicting-attributes" },
        { ClientErrorBadRequest, "client-error-bad-request" },
        { ClientErrorForbidden, "client-error-forbidden" },
        { ClientErrorNotAuthenticated, "client-error-not-authenticated" },
        { ClientErrorNotAuthorized, "client-error-not-authorized" },
        { ClientErrorNotPossible, "client-error-not-possible" },
        { ClientErrorTimeout, "client-error-timeout" },
        { ClientErrorNotFound, "client-error-not-found" },
        { ClientErrorGone, "client-error-gone" },
        { ClientErrorRequestEntityTooLarge, "client-error-request-entity-too-large" },
        { ClientErrorRequestValueTooLong, "client-error-request-value-too-long" },
        { ClientErrorDocumentFormatNotSupported, "client-error-document-format-not-supported" },
        { ClientErrorAttributesOrValuesNotSupported, "client-error-attributes-or-values-not-supported" },
        { ClientErrorUriSchemeNotSupported, "client-error-uri-scheme-not-supported" },
        { ClientErrorCharsetNotSupported, "client-error-charset-not-supported" },
        { ClientErrorConflictingAttributes, "client-error-conflicting-attributes" },
        { ClientErrorCompressionNotSupported, "client-error-compression-not-supported" },
        { ClientErrorCompressionError, "client-error-compression-error" },
        { ClientErrorDocumentFormatError, "client-error-document-format-error" },
        { ClientErrorDocumentAccessError, "client-error-document-access-error" },
        { ServerErrorInternalError, "server-error-internal-error" },
        { ServerErrorOperationNotSupported, "server-error-operation-not-supported" },
        { ServerErrorServiceUnavailable, "server-error-service-unavailable" },
        { ServerErrorVersionNotSupported, "server-error-version-not-supported" },
        { ServerErrorDeviceError, "server-error-device-error" },
        { ServerErrorTemporaryError, "server-error-temporary-error" },
        { ServerErrorNotAcceptingJobs, "server-error-not-accepting-jobs" },
        { ServerErrorBusy, "server-error-busy" },
        { ServerErrorJobCancelled, "server-error-job-canceled" },
        { ServerErrorMultipleDocumentsNotSupported, $"server-error-multiple-documents-not-supported" }
    };

    /// <summary>
    /// The ranges leave gaps: values from 512 to 767, below 0 or above 1535 satisfy none of these
    /// properties, so 0x0200 is neither successful nor an error. By contrast, 1035 falls in
    /// 1024–1279 and counts as a client error.
    /// </summary>
    public bool IsSuccessful => Value >= 0 && Value <= 255;

    public bool IsInformational => Value >= 256 && Value <= 511;

    public bool IsRedirection => Value >= 768 && Value <= 1023;

    public bool IsClientError => Value >= 1024 && Value <= 1279;

    public bool IsServerError => Value >= 1280 && Value <= 1535;

    /// <summary>
    /// Any short is accepted, including values with no named instance.
    /// </summary>
    public StatusCode(short value)
        : base(value)
    {
    }

    public override string ToString()
    {
        // Named codes print their symbolic text, and others print as four hex digits. For example,
        // new StatusCode(1290) prints 0x050A and still reports IsServerError.
        if (SymbolicValues.TryGetValue(this, out var value))
        {
            return value;
        }
        return $"0x{Value:X4}";
    }
}
