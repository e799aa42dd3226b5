using System.Runtime.CompilerServices;

// The stand-in server (stubs/RciServer) uses the TCP connection, and the tests drive the
// connection window through its internal classes.
[assembly: InternalsVisibleTo("RciServer")]
[assembly: InternalsVisibleTo("Norsavex.Tests")]
