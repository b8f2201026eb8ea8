/*
 * Signals a missing user; the parameterless constructor supplies "User not found." and every
 * overload chains to the message-and-inner-exception one.
 */
namespace FenriVo.SmartClient.Shared.Logic.Peer;

using System;

public class UserNotFoundException : Exception
{
    public UserNotFoundException()
        : this("User not found.")
    {
    }

    public UserNotFoundException(string? message)
        : this(message, null)
    {
    }

    public UserNotFoundException(string? message, Exception? innerException)
        : base(message, innerException)
    {
    }
}
