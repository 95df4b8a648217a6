// STAND-IN : ce programme remplace le service cloud d'Obdatix, qui n'est pas disponible ici.
// Il écoute sur http://127.0.0.1:5080 (la valeur par défaut d'OBDATIX_CLOUD_URL ; --urls pour une autre adresse).
// Il garde en mémoire les demandes d'essai et les signaux de vie, répond à un paiement par une page
// disant que le paiement n'a pas été effectué, refuse toujours la licence, et sert un manifeste de
// version avec l'installateur factice qu'il nomme (SHA-256 réel, calculé au démarrage).
using System.Collections.Concurrent;
using System.Security.Cryptography;
using Obdatix.Cloud.Contracts;

var app = WebApplication.CreateBuilder(args).Build();

var essais = new ConcurrentQueue<EssaiRequest>();
var vus = new ConcurrentDictionary<Guid, DateTime>();
var installateur = Path.Combine(AppContext.BaseDirectory, "ObdatixSetup.txt");
var sha256 = Convert.ToHexString(SHA256.HashData(File.ReadAllBytes(installateur)));

app.MapPost("/api/essais", (EssaiRequest demande) =>
{
    essais.Enqueue(demande);
    app.Logger.LogInformation("Demande d'essai : {Societe} {Telephone} {Empreinte}", demande.Societe, demande.Telephone, demande.Empreinte);
    return Results.Ok();
});
app.MapPost("/api/heartbeat", (HeartbeatRequest signal) =>
{
    vus[signal.InstallationId] = DateTime.UtcNow;
    return Results.Ok();
});
app.MapGet("/api/journal", () => new { Essais = essais.ToArray(), Installations = vus });

app.MapPost("/api/paiements/checkout", (CheckoutRequest demande, HttpRequest requete) =>
    new CheckoutResponse { CheckoutUrl = $"{requete.Scheme}://{requete.Host}/paiement/{Guid.NewGuid():N}" });
app.MapGet("/paiement/{id}", (string id) => Results.Content(
    "<html><meta charset=\"utf-8\"><body><h1>Paiement non effectué</h1>"
    + "<p>Service de paiement de remplacement (stand-in) : aucun paiement n'est encaissé ici.</p></body></html>", "text/html"));
app.MapGet("/api/licences/{empreinte}", (string empreinte) => Results.NotFound());

app.MapGet("/api/version", () => new VersionManifest
{
    Version = "1.0.1",
    Url = "installateur/ObdatixSetup.txt",
    Sha256 = sha256,
    Notes = "Version de démonstration du stand-in.",
});
app.MapGet("/installateur/ObdatixSetup.txt", () => Results.File(installateur, "application/octet-stream", "ObdatixSetup.txt"));

app.Run(app.Configuration["urls"] ?? "http://127.0.0.1:5080");
