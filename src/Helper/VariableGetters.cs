using System;
using System.Linq;
using Owen.ProgrammableRelay;

namespace ProgramRelayFBD.Helper
{
    /// <summary>
    /// Базовый класс, для получения и симулирования значений из переменных.
    /// </summary>
    internal abstract class BaseVariableGetter
    {
        protected readonly BaseVariableInfo _variableDescriptor;

        /// <summary>
        /// Gets the variable.
        /// </summary>
        /// <param name="program">Source program.</param>
        /// <param name="serviceProvider">The service provider.</param>
        /// <returns>
        /// A variable based on given source.
        /// </returns>
        internal abstract BaseVariable GetVariable(ProgramCode program, IServiceProvider serviceProvider);

        protected BaseVariableGetter(BaseVariableInfo variableDescriptor)
        {
            _variableDescriptor = variableDescriptor;
        }
    }

    /// <summary>
    /// Класс, для получения и симулирования значений из переменных времени.
    /// </summary>
    internal sealed class ClockVariableGetter : BaseVariableGetter
    {
        private readonly int _byteNumber;

        /// <summary>
        /// Initializes a new instance of the <see cref="ClockVariableGetter"/> class.
        /// </summary>
        /// <param name="byteNumber">The byte number.</param>
        /// <param name="variableDescriptor">The variable descriptor.</param>
        public ClockVariableGetter(string byteNumber, BaseVariableInfo variableDescriptor) : base(variableDescriptor)
        {
            // The byte number must parse as an integer, otherwise the constructor throws. Its
            // value selects the field in GetValueFromDateTime.
            _byteNumber = int.Parse(byteNumber);
        }

        internal override BaseVariable GetVariable(ProgramCode program, IServiceProvider serviceProvider)
        {
            var variables = program.Generator.GetVariables().ToList();
            var secondVariableId = variables.First(item => string.Equals(item.Template.Name, "RTC.second", StringComparison.Ordinal)).Id;
            // Clock variables are laid out with consecutive ids starting at RTC.second. For
            // example, byte number 2 (hour) is the variable with id RTC.second id + 2.
            var variableValue = variables.First(item => item.Id == secondVariableId + _byteNumber);
            var schemeService = (ProgramRelayFBD.ApplicationLayer.SchemeEditor.DrawingSimulationService)(serviceProvider.GetService(typeof(ProgramRelayFBD.ApplicationLayer.SchemeEditor.DrawingSimulationService)) ?? throw new InvalidOperationException());
            if (schemeService.Enabled)
            {
                variableValue.SetSimulationValue(GetValueFromDateTime(schemeService.GetCurrentDateTime(), _byteNumber));
            }
            return variableValue;
        }

        /// <summary>
        /// Offset 3 has no mapping, and it throws along with any offset above 6.
        /// </summary>
        private static int GetValueFromDateTime(DateTime dateTime, int byteNumber) => byteNumber switch
        {
            0 => dateTime.Second,
            1 => dateTime.Minute,
            2 => dateTime.Hour,
            4 => dateTime.Day,
            5 => dateTime.Month,
            6 => int.Parse(new string(dateTime.Year.ToString().AsEnumerable().Reverse().Take(2).Reverse().ToArray())),
            _ => throw new NotSupportedException(),
        };
    }
}
