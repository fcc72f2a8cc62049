using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("WatchDogPRO.Tests")]
