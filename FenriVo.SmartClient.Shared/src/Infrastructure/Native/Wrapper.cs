/*
 * Carries errors across the boundary with a native library that keeps an error code and message of
 * its own. Unwrap calls into native code, then reads that state, clears it and throws the matching
 * .NET exception. Wrap runs managed code and does the reverse: a thrown exception is stored as a
 * native code and message instead of escaping, and success clears the state. Strings returned by
 * native code are UTF-16 pointers. They are copied into managed strings and then freed through the
 * library's own delete function.
 */
using System;
using System.Runtime.InteropServices;

namespace FenriVo.SmartClient.Shared.Infrastructure.Native
{
    public static class Wrapper
    {
        /// <summary>
        /// The numeric values, 0 to 5 in declaration order, are what pass to and from the native
        /// side, so members must not be reordered.
        /// </summary>
        private enum ErrorCode : uint
        {
            NoError,
            InvalidArgument,
            OutOfRange,
            LogicError,
            RuntimeError,
            UnknownError
        };

        /// <summary>
        /// The error check runs after the call, so a native failure surfaces as an exception on the
        /// calling thread.
        /// </summary>
        public static void Unwrap(Action action)
        {
            action();
            HandleError();
        }

        public static TResult Unwrap<TResult>(Func<TResult> function)
        {
            TResult result = function();
            HandleError();
            return result;
        }

        /// <summary>
        /// The native function returns a string pointer. It is copied and then freed, so the
        /// pointer is invalid afterwards.
        /// </summary>
        public static string UnwrapString(Func<nint> function)
        {
            return GetString(str: Unwrap(function))!;
        }


        /// <summary>
        /// The exception is recorded rather than rethrown, and the native state is cleared on
        /// success. That way a stale error from an earlier call is never read.
        /// </summary>
        public static void Wrap(Action action)
        {
            try
            {
                action();
                Error_Clear();
            }
            catch (Exception ex)
            {
                SetError(ex);
            }
        }

        /// <summary>
        /// On failure this returns default for TResult, and the error is left in the native state.
        /// </summary>
        public static TResult? Wrap<TResult>(Func<TResult> function)
        {
            try
            {
                TResult result = function();
                Error_Clear();
                return result;
            }
            catch (Exception ex)
            {
                SetError(ex);
                return default;
            }
        }

        [DllImport(dllName: "SmartClientPrint", CharSet = CharSet.Unicode)]
        private static extern void String_Delete(nint str);

        [DllImport(dllName: "SmartClientPrint", CharSet = CharSet.Unicode)]
        private static extern void Error_Clear();

        [DllImport(dllName: "SmartClientPrint", CharSet = CharSet.Unicode)]
        private static extern void Error_Set(uint errorCode, string message);

        [DllImport(dllName: "SmartClientPrint", CharSet = CharSet.Unicode)]
        private static extern uint Error_GetCode();

        [DllImport(dllName: "SmartClientPrint", CharSet = CharSet.Unicode)]
        private static extern nint Error_GetMessage();

        private static void HandleError()
        {
            ErrorCode errorCode = (ErrorCode)Error_GetCode();
            if (errorCode != ErrorCode.NoError)
            {
                string? errorMessage = GetString(str: Error_GetMessage());
                // The state is cleared before throwing, so the next Unwrap does not report the
                // same error again.
                Error_Clear();
                switch (errorCode)
                {
                    case ErrorCode.InvalidArgument:
                        throw new ArgumentException(message: errorMessage);
                    case ErrorCode.OutOfRange:
                        throw new ArgumentOutOfRangeException(paramName: null, message: errorMessage);
                    case ErrorCode.LogicError:
                        throw new InvalidOperationException(message: errorMessage);
                    case ErrorCode.RuntimeError:
                        throw new SystemException(message: errorMessage);
                    default:
                        throw new Exception(message: errorMessage);
                }
            }
        }

        private static void SetError(Exception? exception)
        {
            if (exception is null)
            {
                Error_Clear();
                return;
            }
            ErrorCode errorCode;
            // Rethrowing sorts the exception by its type, and the catch order matters.
            // ArgumentOutOfRangeException derives from ArgumentException, and both that and
            // InvalidOperationException derive from SystemException. For example,
            // ArgumentNullException maps to InvalidArgument and ObjectDisposedException maps to
            // LogicError.
            try
            {
                throw exception;
            }
            catch (ArgumentOutOfRangeException)
            {
                errorCode = ErrorCode.OutOfRange;
            }
            catch (ArgumentException)
            {
                errorCode = ErrorCode.InvalidArgument;
            }
            catch (InvalidOperationException)
            {
                errorCode = ErrorCode.LogicError;
            }
            catch (SystemException)
            {
                errorCode = ErrorCode.RuntimeError;
            }
            catch
            {
                errorCode = ErrorCode.UnknownError;
            }

            // Only the code and the message cross to native code; the stack trace and inner
            // exceptions are lost.
            Error_Set(errorCode: (uint)errorCode, message: exception.Message);
        }

        /// <summary>
        /// A zero pointer gives null. By default the native string is freed right after copying;
        /// pass false to keep it alive.
        /// </summary>
        private static string? GetString(nint str, bool freeMemory = true)
        {
            string? result = Marshal.PtrToStringUni(ptr: str);
            if (freeMemory)
                Unwrap(action: () => String_Delete(str: str));
            return result;
        }
    }
}
