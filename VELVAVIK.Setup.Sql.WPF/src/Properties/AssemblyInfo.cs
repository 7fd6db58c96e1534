using VELVAVIK.Setup.Bootstrapper.Burn;
using VELVAVIK.Setup.Sql.WPF;

// The Burn bootstrapper application starts this setup through Program: it creates
// Program(BurnContext) and calls Main(string[]).
[assembly: AppHost(typeof(Program), "Main", "VELVAVIK.Setup.Sql.WPF")]

// The tests use the internal editions.
[assembly: System.Runtime.CompilerServices.InternalsVisibleTo("VELVAVIK.Setup.Sql.WPF.Tests")]
