/*
 * Time source giving a uint time value and a DateTime.
 */
using System;

namespace ProgramRelayFBD
{
    public interface ITimeSource
    {
        uint GetTime();
        DateTime GetDate();
    }
}
