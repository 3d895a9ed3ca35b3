using ProgramRelayFBD.MVP;
using ProgramRelayFBD.Properties;
using System;

namespace ProgramRelayFBD.Calibrating.PRMx3;

/// <summary>
/// Базовая модель для калибровок входных аналоговых сигналов ПР200
/// </summary>
public abstract class BaseCalibrationPresenter : BaseViewModelWithValidation
{
    /// <summary>
    /// Записать значение параметра в прибор
    /// </summary>
    /// <param name="p">параметр</param>
    /// <param name="device">прибор</param>
    protected void WriteParameter(Parameter p, Device device)
    {
        if (!device.WriteParameter(p))
            throw new InvalidOperationException(
                $"{Resources.String388} <b>\"{p.Description}\"</b>.<br/><br/><font color='red'><b>{p.Error}</b></font><br/><br/>{Resources.String498}");
    }
}
