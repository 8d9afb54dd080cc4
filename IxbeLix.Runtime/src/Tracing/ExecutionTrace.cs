using System.IO;
using IxbeLix.Common.Utilities;
using IxbeLix.Runtime.Tracing.Readers;

namespace IxbeLix.Runtime.Tracing
{
	public static class ExecutionTrace
	{
		// Path to *.irtrace can either be a V4 trace, or a compressed trace file.
		// If it's compressed, the code will automatically extract to a temp file, as SQLite requires an uncompressed file.
		// If it's a compressed, temporary file, the secondary file is registered to be deleted gracefully after this file is fully read / closed.
		public static IExecutionTrace Load(string ruleTraceFilePath)
		{
			FileInfo traceFile = new FileInfo(ruleTraceFilePath);

			// Passing true presumably affects how the file is checked; an uncompressed file is
			// read in place.
			if (!TraceManifest.IsCompressedTraceFile(traceFile, true))
			{
				return new SqliteTraceReader(traceFile, false);
			}

			TraceManifest manifest;
			string uncompressedFilePath = TempStore.GetTempFileName(TempStore.TempFileCategory.RuleLangCompile);
			FileInfo uncompressedTraceFile = TraceManifest.DecompressTraceFile(traceFile, uncompressedFilePath, out manifest);

			// True marks the reader as owning the temporary decompressed file, so the file is
			// removed once the reader is done with it.
			return new SqliteTraceReader(uncompressedTraceFile, true);
		}
	}
}
