/*
 * Exports an inventory check for one report to an Excel workbook. AsyncExecute collects the
 * write-off, shortage and SNK parameters from a dialog, asks for a save path, then passes
 * everything to ExportAsync. ExportAsync stores the database context and both ids in fields before
 * anything reads them. GetShortsAsync uses those fields to load one shortage, turns each product
 * into a one-unit record, and merges the records through the two nested comparers; ToOuter then
 * shapes each merged record into a table line. Fill writes both sheets, the shortages and the
 * organization's labour costs for the report period, and then the workbook is saved.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Client_App.ViewModels.ExcelExport.Snk;
using Client_App.Views.ExcelExport.Snk;
using ClosedXML.Excel;
using Microsoft.EntityFrameworkCore;
using Models.Collections;
using Models.DBRealization;
using Models.DTO;

namespace Client_App.Commands.AsyncCommands.ExcelExport.Snk
{
    public class ExcelExportCheckInventoriesAsyncCommand : ExcelExportSnkBaseAsyncCommand
    {
        #region AsyncExecute

        /// <summary>
        /// Диалог параметров, выбор файла и выгрузка для выбранного отчёта.
        /// </summary>
        public override async Task AsyncExecute(object? parameter)
        {
            // Any other parameter type ends the command silently, so no dialog is shown.
            if (parameter is not Report report) return;
            var vm = new CheckInventoriesVM();
            // The dialog must return true; cancelling or closing it ends the command before a path
            // is asked for, and vm keeps the chosen ids that are read after it closes.
            if (!await new CheckInventoriesWindow { DataContext = vm }.ShowDialog<bool>(OwnerWindow!)) return;
            // A null result from the save dialog stops the export; the property pattern binds only
            // a non-null value to path.
            if (await ChooseSavePath($"Проверка инвентаризаций {report.FormNum_DB}") is not { } path) return;
            await ExportAsync(report, vm.WriteoffId, vm.ShortageId, vm.SnkParams, path);
        }

        #endregion

        #region ExportAsync

        /// <summary>
        /// Лист недостач (строки GetShortsAsync) и лист трудозатрат организации отчёта за его период.
        /// Неизвестная недостача (или недостача без изделий этого списания) — сообщение, файл не пишется.
        /// </summary>
        public async Task ExportAsync(Report report, int writeoffId, int shortageId, SnkParamsDto snkParams, string path)
        {
            // These fields must be set here, because GetShortsAsync reads them instead of taking
            // parameters.
            _arhiveContext = StaticConfiguration.DBModel;
            _writeoffId = writeoffId;
            _arhiveAggregationProductId = shortageId;
            // This mirrors the query in GetShortsAsync: a shortage with this id must have at least
            // one product linked to the write-off, so the later FirstAsync and First calls find a
            // match instead of throwing.
            if (!await _arhiveContext.Shortages.AnyAsync(x => x.Id == shortageId
                    && x.TableProducts.Any(tp => tp.TableProductSnks.Any(s => s.TableWriteoffSnkId == writeoffId))))
            {
                await ShowMessage("Проверка инвентаризаций", $"Недостача {shortageId} по списанию {writeoffId} не найдена.");
                return;
            }
            // The period bounds are strings parsed with Russian culture; a value that does not
            // parse throws FormatException before any sheet is built.
            var ru = CultureInfo.GetCultureInfo("ru-RU");
            var costs = await GetAllCostsAsync(report.Reports!.Id, report.FormNum_DB!, snkParams,
                DateOnly.Parse(report.StartPeriod_DB!, ru), DateOnly.Parse(report.EndPeriod_DB!, ru), _arhiveContext, new CancellationTokenSource());
            using var workbook = new XLWorkbook();
            // Each merged record is paired with its ToOuter line; number, GOST code and business
            // number come from the line, while count, type and warranty come from the record.
            Fill(workbook.AddWorksheet("Недостачи"),
                ["Номер", "Код изделия", "Номер типа изделия", "Количество", "Тип изделия", "Гарантия до"],
                (await GetShortsAsync()).Select(x => (x, line: ToOuter(x))).Select(t => new XLCellValue[]
                    { t.line.Number, t.line.KodProduct.GostLocalCode, t.line.BusinessNumberProductType, t.x.Count, t.x.ProductType, t.x.WarrantyDate }));
            Fill(workbook.AddWorksheet("Трудозатраты"),
                ["Организация", "Подразделение", "Адрес подразделения", "Основная зарплата", "Проездные", "Командировки", "СИЗ", "Медицина", "Социальные выплаты"],
                costs.Select(x => new XLCellValue[] { x.OrganizationId, x.DepartmentId, x.DepartmentAdresId, x.MainZarplataCost,
                    x.TravelCardCost, x.TripCost, x.SizCost, x.MedicineCost, x.SocialBenefitCost }));
            await SaveAndTell(workbook, path);
        }

        /// <summary>
        /// The header goes in row 1 and each data row below it, with array index c in spreadsheet
        /// column c + 1; a six-cell header fills A1 to F1, and the first shortage fills row 2.
        /// </summary>
        private static void Fill(IXLWorksheet sheet, XLCellValue[] header, IEnumerable<XLCellValue[]> rows)
        {
            var r = 1;
            foreach (var row in rows.Prepend(header))
            {
                for (var c = 0; c < row.Length; c++) sheet.Cell(r, c + 1).Value = row[c];
                r++;
            }
        }

        #endregion


        async Task<List<ShortFormDTO>> GetShortsAsync()
        {

            List<ShortFormDTO> shortForms = new List<ShortFormDTO>();

            // Only SNK links of the chosen write-off are included, so products without such a link
            // keep an empty TableProductSnks collection.
            var identifiedShorts = await _arhiveContext.Shortages.Include(x => x.TableProducts).ThenInclude(x => x.TableProductType)
                .Include(x => x.TableProducts)
                .ThenInclude(x => x.TableProductSnks.Where(tpsnk => tpsnk.TableWriteoffSnkId == _writeoffId)).ThenInclude(x => x.TableWriteoffSnk.TableProvider)
                .AsNoTracking().FirstAsync(x => x.Id == _arhiveAggregationProductId);

            // The provider comes from the first product that still has a link after filtering;
            // every remaining link points to the same write-off, so its provider serves the whole
            // shortage.
            var provider = identifiedShorts.TableProducts.First(x => x.TableProductSnks.Count > 0).TableProductSnks.First().TableWriteoffSnk.TableProvider;
            if (provider == null) throw new Exception("Поставщик не определен");

            // создание объекта "информация о поставщике" форматирует имя поставщика
            ProviderInfo providerDTO = new ProviderInfo(provider.Name, provider.Inn, String.Format("{0},{1},{2}",
                provider.Land, provider.Lpunkt, provider.Nul), String.Format("{0},{1}",
                identifiedShorts.Mi08B11, identifiedShorts.Mi08B12));

            // Each product becomes one record with Count 1; an empty serial sets NoNumber and
            // leaves Serials empty, and a DateTime.MinValue warranty becomes null.
            var shortsSerial = identifiedShorts.TableProducts.Select(tp => new ShortFormDTO()
            {
                NoNumber = string.IsNullOrEmpty(tp.SerialNumber),
                Serials = string.IsNullOrEmpty(tp.SerialNumber) ? [] : [tp.SerialNumber],
                Gost = tp.TableProductType!.Gost,
                Provider = providerDTO,
                TableProductsId = tp.Id,
                Count = 1,
                ProductType = tp.TableProductType!.Name,
                WarrantyDate = tp.MinWarrantyDate == DateTime.MinValue ? null : tp.MinWarrantyDate,
            }).ToList();

            // Serial items are grouped by HelperString with the comparer below. The item with the
            // highest TableProductsId represents each group and becomes the dictionary key,
            // carrying the group's count.
            Dictionary<ShortFormDTO, HashSet<string>> shortsSerialSerial = shortsSerial
                .Where(x => x.IsSerial).GroupBy(x => x.HelperString, new CustomShortTableProductSerialsCount())
                .Select(x => new { longForm = x.MaxBy(sf => sf.TableProductsId), count = x.Sum(sf => sf.Count) })
                .DistinctBy(sf => sf.longForm.HelperString, new CustomShortTableProductSerialsCount())
                .ToDictionary(key => key.longForm with { Count = key.count }, entry => new HashSet<string>(entry.longForm.Serials));

            // Serial items are grouped a second time, by product type and provider, so each serial
            // product counts in both this dictionary and the one above. Count sums ones, so it
            // equals the group size: products 5, 7 and 9 sharing a key give a copy of product 9
            // with Count 3.
            Dictionary<ShortFormDTO, HashSet<string>> shortsNoNumberSerial = shortsSerial
                .Where(x => x.IsSerial).GroupBy(x => x.ProductTypeProvider, new CustomShortProductTypeProviderCount())
                .Select(x => new { longForm = x.MaxBy(sf => sf.TableProductsId), count = x.Sum(sf => sf.Count) })
                .DistinctBy(sf => sf.longForm.ProductTypeProvider, new CustomShortProductTypeProviderCount())
                .ToDictionary(key => key.longForm with { Count = key.count }, entry => new HashSet<string>(entry.longForm.Serials));

            // Non-serial items are grouped the same way; only the keys, which are representatives
            // carrying the group counts, reach the result.
            Dictionary<ShortFormDTO, HashSet<string>> shortsNoNumberCountable = shortsSerial
                .Where(x => x.IsSerial == false).GroupBy(x => x.ProductTypeProvider, new CustomShortProductTypeProviderCount())
                .Select(x => new { longForm = x.MaxBy(sf => sf.TableProductsId), count = x.Sum(sf => sf.Count) })
                .DistinctBy(sf => sf.longForm.ProductTypeProvider, new CustomShortProductTypeProviderCount())
                .ToDictionary(key => key.longForm with { Count = key.count }, entry => new HashSet<string>(entry.longForm.Serials));


            // The result lists HelperString groups first, then serial type-provider groups, then
            // non-serial groups, each in its dictionary's enumeration order.
            foreach (var item in shortsSerialSerial) shortForms.Add(item.Key);
            foreach (var item in shortsNoNumberSerial) shortForms.Add(item.Key);
            foreach (var item in shortsNoNumberCountable) shortForms.Add(item.Key);

            return shortForms;
        }
        /// <summary>
        /// Without a serial, the line number is the Commented_NO_NUMBER_LINE constant. Otherwise it
        /// is the first serial, which exists because a non-empty serial always yields a one-element
        /// list.
        /// </summary>
        private OuterTableLine ToOuter(ShortFormDTO shortInfoDTO) => new OuterTableLine
        {
            Number = shortInfoDTO.NoNumber ? Commented_NO_NUMBER_LINE : shortInfoDTO.Serials.First(),
            KodProduct = new KodProductLine { GostLocalCode = shortInfoDTO.Gost! },
            BusinessNumberProductType = shortInfoDTO.Provider.Mi08B12
        };

        /// <summary>
        /// Records are equal when product type, provider INN and HelperString match. The hash adds
        /// the same three hashes, with a null HelperString counting as zero, so equal records hash
        /// alike.
        /// </summary>
        class CustomShortTableProductSerialsCount : IEqualityComparer<ShortFormDTO>
        {
            public bool Equals(ShortFormDTO? x, ShortFormDTO? y)
            =>
                x!.ProductType == y!.ProductType &&
               x.Provider.Inn == y.Provider.Inn &&
               x.HelperString == y.HelperString;

            public int GetHashCode(ShortFormDTO obj)
            =>
                obj.ProductType.GetHashCode() +
                obj.Provider.Inn.GetHashCode() +
                (obj.HelperString is null ? 0 : obj.HelperString.GetHashCode());
        }
        /// <summary>
        /// Equality covers GOST, product type, the provider's INN and address parts, and
        /// ProductTypeProvider. The hash sums the hashes of the same seven values, so equal records
        /// land in one group.
        /// </summary>
        class CustomShortProductTypeProviderCount : IEqualityComparer<ShortFormDTO>
        {
            public bool Equals(ShortFormDTO? x, ShortFormDTO? y)
            =>
                x!.Gost == y!.Gost && x.ProductType == y.ProductType &&
                x.Provider.Inn == y.Provider.Inn &&
                x.Provider.Land == y.Provider.Land &&
                x.Provider.Lpunkt == y.Provider.Lpunkt &&
                x.Provider.Nul == y.Provider.Nul &&
                x.ProductTypeProvider == y.ProductTypeProvider;

            public int GetHashCode(ShortFormDTO obj)
            =>
                obj.Provider.Inn.GetHashCode() + obj.ProductType.GetHashCode() +
                obj.Provider.Land.GetHashCode() + obj.Gost.GetHashCode() +
                obj.Provider.Lpunkt.GetHashCode() + obj.Provider.Nul.GetHashCode() +
                obj.ProductTypeProvider.GetHashCode();
        }
        /// <summary>
        /// Named kinds of inventory discrepancy; the members take the default values 0 to 9 in
        /// declaration order.
        /// </summary>
        enum InventoryErrorTypeEnum
        {
            InventoryDuplicate,
            RegisteredAndNotInventoriedUnit,
            MissingFromInventoryUnit,
            GivenUnitIsInventoried,
            UnInventoriedUnitGivenAway,
            ReDeRegistration,
            InventoriedUnitReceived,
            ReRegistration,
            ZeroOperationWithUnInventoriedUnit,
            QuantityGivenExceedsAvailable
        }
        
    }
}
