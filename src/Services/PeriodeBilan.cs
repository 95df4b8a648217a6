/*
 * Report periods with fixed values: week 0, month 1, year 2.
 */
namespace Obdatix.App.Services;

public enum PeriodeBilan
{
    Semaine = 0,
    Mois = 1,
    Annee = 2
}
