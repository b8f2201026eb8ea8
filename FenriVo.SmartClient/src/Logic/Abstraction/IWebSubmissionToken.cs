/*
 * Disposable token exposing a string Value and a separate HasValue flag.
 */
using System;

namespace FenriVo.SmartClient.Logic.Abstraction
{
    public interface IWebSubmissionToken : IDisposable
    {
        string Value { get; }
        bool HasValue { get; }
    }
}
