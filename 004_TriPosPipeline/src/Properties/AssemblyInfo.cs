using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("TriPos.Tests")]
