/*
 * Sale payment modes with fixed values: cash is 0, credit is 1.
 */
namespace Obdatix.App.Services;

public enum ModePaiementVente
{
    Comptant = 0,
    Credit = 1
}
