/*
 * Tracks biometric login state as bit flags that combine hardware conditions with user choices.
 * The state is available both as a current value and as an observable stream. The controller also
 * offers set-up, authentication returning a string, disabling and state validation.
 */
using System;
using System.Threading.Tasks;

namespace Shared.Source.Biometrics
{
  [Flags]
  public enum BiometricsFlags
  {
    None = 0x0,
    HardwareExists = 0x1,
    HardwareAvailable = 0x2,
    HardwareEnrolled = 0x4,
    HardwareReadyForSetup = HardwareExists | HardwareEnrolled,  //(0x05)
    UserEnabled = 0x8,
    UserDeclinedEnrollment = 0x10,
    UserSavedSecureData = 0x20,
    UserCanEnable = HardwareExists | HardwareAvailable | HardwareEnrolled,  //(0x07)
    /// <summary>
    /// To test a combined flag, check (flags &amp; LoginIsAvailable) == LoginIsAvailable; testing
    /// only for a nonzero result would pass when just HardwareExists (0x1) is set.
    /// </summary>
    LoginIsAvailable = UserCanEnable | UserEnabled | UserSavedSecureData, //(0x2F)
  }

  /// <summary>
  /// Mirrors the three hardware bits as separate booleans, plus a flag recording whether this state
  /// is valid.
  /// </summary>
  public struct BiometricsHardwareState
  {
    public bool HardwareExists;
    public bool HardwareAvailable;
    public bool HardwareEnrolled;
    public bool HardwareStateIsValid;
  }

  public interface IBiometricsController
  {
    BiometricsFlags BiometricsFlags { get; }

    IObservable<BiometricsFlags> BiometricsStateObservable { get; }

    /// <summary>
    /// HasSavedSecureData is write-only; reading it back means testing UserSavedSecureData (0x20)
    /// in BiometricsFlags.
    /// </summary>
    bool HasSavedSecureData { set; }

    Task SetUpBiometrics(string promptTitle, string promptMessage);

    Task<string> AuthenticateWithBiometrics(string promptMessage);

    void DisableBiometrics();

    bool ValidateBiometricsState();
  }
}
