using System.Windows;

namespace FENROREX.FENTEVIA.Model.TopMenuInterfaces
{
    /// <summary>
    /// One entry of the top menu as its view model drives it.
    /// </summary>
    public interface ITopMenuElement
    {
        /// <summary>While true the menu cannot be closed or switched to another entry.</summary>
        bool IsBlocksMenu { get; set; }

        Visibility Visibility { get; set; }

        /// <summary>Opens the entry as if the user had picked it.</summary>
        void Activate();

        /// <summary>Closes the entry and unblocks the menu.</summary>
        void Deactivate();
    }
}
