/*
 * Registering and Reregistering are ongoing; Registered and RegistrationFailed both count as
 * complete, so completion does not imply success.
 */
namespace FenriVo.SmartClient.Shared.Logic.Peer;

public static class RegistrationStatusExtensions
{
    public static bool IsOngoing(this RegistrationStatus registrationStatus) =>
        registrationStatus is RegistrationStatus.Registering or RegistrationStatus.Reregistering;

    public static bool IsComplete(this RegistrationStatus registrationStatus) =>
        registrationStatus is RegistrationStatus.Registered or RegistrationStatus.RegistrationFailed;
}
