/*
 * Hooks for special server conditions: version mismatch, server error, invalid session, high load,
 * maintenance mode, scheduled maintenance or new-version start times passed as ints, and a ban for
 * a player id.
 */
using FlatBuffers;

public interface ITinyApiServerCallbacks
{
    void VersionMismatchCallback(string version);
    void ServerErrorCallback(SpecialCaseServerResponse specialResponse);
    void InvalidSessionCallback();
    void HighLoadCallback();
    void InMaintenanceModeCallback();
    void SetMaintenanceModeTime(int maintenanceModeUnixStartTime);
    void SetNewVersionTime(int newVersionUnixStartTime);
    void Banned(int playerId);
}
