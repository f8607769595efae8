/*
 * Shared members for the Snk export commands: a marker constant, fields for an archive context and
 * two ids, and a query. The query merges organization ids for a folder from two payment tables,
 * drops duplicates and nulls, and keeps ids within the inclusive range.
 */
using Models.DBRealization;
using Models.DTO;
using Microsoft.EntityFrameworkCore;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Client_App.Commands.AsyncCommands.ExcelExport.Snk;

public abstract partial class ExcelExportSnkBaseAsyncCommand
{
    protected const string Commented_NO_NUMBER_LINE = "б/н";

    /// <summary>
    /// null! only silences the nullable warning, so it must be assigned before use.
    /// </summary>
    protected DBModel _arhiveContext = null!;

    protected int _writeoffId;

    protected int _arhiveAggregationProductId;

    /// <summary>
    /// Id организаций папки, попадающие в диапазон параметров.
    /// </summary>
    protected static async Task<List<int>> GetOrganizIdsByRangeAsync(int folderId, SnkParamsDto snkParams, DBModel db, CancellationTokenSource cts) =>
        await db.Oplata84_85s.Where(x => x.BuhSnkSprFolderId == folderId).Select(x => x.OrganizationId)
            .Union(db.Oplata85PostuplenieForms.Where(x => x.BuhSnkSprFolderId == folderId).Select(x => x.OrganizationId))
            .Where(x => x != null && x >= snkParams.OrganizationFrom && x <= snkParams.OrganizationTo)
            .Select(x => (int)x!)
            .ToListAsync(cts.Token);
}
