/*
 * Exception for invalid IPP configuration, with the three standard constructors: empty, message
 * only, and message with inner exception.
 */
namespace FenriVo.SmartClient.Shared.Logic.Configuration;

using System;

public class InvalidIppConfigurationException : Exception
{
    public InvalidIppConfigurationException()
    {
    }

    public InvalidIppConfigurationException(string message) : base(message)
    {
    }

    public InvalidIppConfigurationException(string message, Exception innerException) : base(message, innerException)
    {
    }
}
