/*
 * Immutable command carrying what a new simulation toolbar button needs: an id, a description and
 * an image, all fixed at construction.
 */
using System;
using System.Drawing;
using CommandProcessor;

namespace ProgramRelayFbd.Messages.Commands.Simulator
{
    /// <summary>
    /// Adds a button to the simulation toolbar.
    /// </summary>
    public sealed class AddSimulationToolbarButtonCommand : Command
    {
        public Guid CommandUniqueid { get; }

        public string Description { get; }

        /// <summary>
        /// The given Image reference is kept as is, not copied.
        /// </summary>
        public Image Image { get; }

        public AddSimulationToolbarButtonCommand(Guid commandUniqueid, string description, Image image)
        {
            CommandUniqueid = commandUniqueid;
            Description = description;
            Image = image;
        }
    }
}
