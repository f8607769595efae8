/*
 * Gathers cost figures for SNK Excel exports from the database. GetAllCostsAsync first finds the
 * folder whose reps id and start and end dates match the requested period. It then gets the
 * organization ids allowed by the SNK parameters. Finally it reads rows of one form number from
 * two payment tables and merges them into one list of ShortFormDTO. Each query uses the same
 * DBModel and waits for the one before it to finish.
 */
using Avalonia.Controls;
using Client_App.ViewModels;
using Client_App.ViewModels.ExcelExport.Snk;
using Microsoft.EntityFrameworkCore;
using Models.Collections.BuhgalterSnk;
using Models.DBRealization;
using Models.DTO;
using Models.Forms.Buhgalter.BuhSnkForms.NewBuhSnkForm;
using Models.Forms.Buhgalter.BuhSnkForms.NewBuhSnkForm.NewOplataSnkForm;
using ReactiveUI;
using Spravochniki;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;

namespace Client_App.Commands.AsyncCommands.ExcelExport.Snk
{
    public abstract partial class ExcelExportSnkBaseAsyncCommand : ExcelBaseAsyncCommand
    {
        /// <summary>
        /// Each query is awaited before the next one starts, because one EF Core context does not
        /// support parallel operations. The caller supplies both the context and the cancellation
        /// source.
        /// </summary>
        protected async Task<List<ShortFormDTO>> GetAllCostsAsync(int repsId, string formNum, SnkParamsDto snkParams, DateOnly firstSnkDate, DateOnly endSnkDate, DBModel db, CancellationTokenSource cts)
        {
            // Both dates must be set and must equal the period exactly. With no match,
            // FirstOrDefaultAsync yields 0, so the later queries filter on folder id 0.
            int folderId = await Task.Run(() => db.BuhSnkSprFolders.Where(x => x.StartDate != null
                && x.EndDate != null
                && repsId == x.RepsId
                && firstSnkDate == x.StartDate
                && endSnkDate == x.EndDate).Select(x => x.Id).FirstOrDefaultAsync(), cts.Token);

            // Only rows whose organization id is in this list reach the result below.
            List<int> organizIds = await GetOrganizIdsByRangeAsync(folderId, snkParams, db,  cts);

            var dates = await Task.Run(() => db.BuhSnkDocNumProdSenderDates
                .AsNoTracking()
                .Where(c => c.BuhSnkSprFolderId == folderId && c.FormNum == formNum)
                .Select(x => new ShortFormStringDatesDTO
                {
                    SenderDT = x.SenderDate,
                    ProdDT = x.ProdDate,
                    GosNum = x.DocNum
                }).ToListAsync(), cts.Token);
            // Union is translated to SQL UNION, which drops duplicates. Two rows with identical
            // costs, organization, department and address therefore collapse into one, even when
            // they come from different tables.
            return await Task.Run(() => db.Oplata84_85s
                .Where(c => c.FormNum == formNum
                    && c.BuhSnkSprFolderId == folderId
                    && organizIds.Contains((int)c.OrganizationId))
                .Select(x => new ShortFormDTO
                {
                    MainZarplataCost = x.MainZarplataCost,
                    TravelCardCost = x.TravelCardCost,
                    TripCost = x.TripCost,
                    SizCost = x.SizCost,
                    MedicineCost = x.MedicineCost,
                    SocialBenefitCost = x.SocialBenefitCost,
                    OrganizationId = x.OrganizationId,
                    DepartmentId = x.DepartmentId,
                    DepartmentAdresId = x.DepartmentAdresId
                })
                .Union(db.Oplata85PostuplenieForms
                    .Where(c => c.FormNum == formNum
                        && c.BuhSnkSprFolderId == folderId
                        && organizIds.Contains((int)c.OrganizationId))
                    .Select(x => new ShortFormDTO
                    {
                        MainZarplataCost = x.MainZarplataCost,
                        TravelCardCost = x.TravelCardCost,
                        TripCost = x.TripCost,
                        SizCost = x.SizCost,
                        MedicineCost = x.MedicineCost,
                        SocialBenefitCost = x.SocialBenefitCost,
                        OrganizationId = x.OrganizationId,
                        DepartmentId = x.DepartmentId,
                        DepartmentAdresId = x.DepartmentAdresId
                    }))
                .ToListAsync(), cts.Token);
        }
    }
}
