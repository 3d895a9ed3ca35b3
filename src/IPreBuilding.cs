/*
 * A hook that runs before building.
 */
namespace ProgramRelayFBD
{
    interface IPreBuilding
    {
        void PreBuilding();
    }
}
