// Stand-in for the ordering API server: a small HTTP service on the loopback address it is given.
var builder = Microsoft.AspNetCore.Builder.WebApplication.CreateBuilder(args);
var app = builder.Build();
app.Run();
