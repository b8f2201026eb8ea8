/*
 * Describes a disposable token whose string value may or may not be present.
 */
using System;

namespace FenriVo.SmartClient.Shared.Logic.WebSubmission;

public interface IWebSubmissionToken : IDisposable
{
    string Value { get; }
    bool HasValue { get; }

}
