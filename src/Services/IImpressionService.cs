/*
 * Declares printing: list installed printers by name, print sale or reception tickets, and print a
 * test ticket.
 */
using Obdatix.App.Models;

namespace Obdatix.App.Services;

/// <summary>Impression des tickets.</summary>
public interface IImpressionService
{
    IReadOnlyList<string> ImprimantesInstallees();
    Task ImprimerTicketAsync(Vente vente);
    Task ImprimerTicketReceptionAsync(Balle balle);
    Task ImprimerTestAsync();
}
