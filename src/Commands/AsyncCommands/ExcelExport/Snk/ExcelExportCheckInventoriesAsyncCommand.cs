using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using Microsoft.EntityFrameworkCore;

namespace Client_App.Commands.AsyncCommands.ExcelExport.Snk
{
    public class ExcelExportCheckInventoriesAsyncCommand : ExcelExportSnkBaseAsyncCommand
    {
        public override Task AsyncExecute(object? parameter) => Task.CompletedTask;

        async Task<List<ShortFormDTO>> GetShortsAsync()
        {

            List<ShortFormDTO> shortForms = new List<ShortFormDTO>();

            // The filtered ThenInclude loads only the TableProductSnks of the current write-off.
            // FirstAsync throws if no shortage has the given aggregation id.
            var identifiedShorts = await _arhiveContext.Shortages.Include(x => x.TableProducts)
                .ThenInclude(x => x.TableProductSnks.Where(tpsnk => tpsnk.TableWriteoffSnkId == _writeoffId))
                .AsNoTracking().FirstAsync(x => x.Id == _arhiveAggregationProductId);

            // The provider comes from the first product that has a row in this write-off, and it
            // is used for every line. First throws if no product has such a row.
            var provider = identifiedShorts.TableProducts.First(x => x.TableProductSnks.Count > 0).TableProductSnks.First().TableWriteoffSnk.TableProvider;
            if (provider == null) throw new Exception("Поставщик не определен");

            // создание объекта "информация о поставщике" форматирует имя поставщика
            ProviderInfo providerDTO = new ProviderInfo(provider.Name, provider.Inn, String.Format("{0},{1},{2}",
                provider.Land, provider.Lpunkt, provider.Nul), String.Format("{0},{1}",
                identifiedShorts.Mi08B11, identifiedShorts.Mi08B12));

            // Each product becomes one line with Count 1, so summing Count over a group gives the
            // number of products in it.
            var shortsSerial = identifiedShorts.TableProducts.Select(tp => new ShortFormDTO()
            {
                NoNumber = false,
                Provider = providerDTO,
                TableProductsId = tp.Id,
                Count = 1,
                ProductType = tp.TableProductType!.Name,
                WarrantyDate = tp.MinWarrantyDate == DateTime.MinValue ? null : tp.MinWarrantyDate,
            }).ToList();

            // Serial items are grouped by HelperString with the comparer below. The item with the
            // highest TableProductsId represents each group and becomes the dictionary key.
            Dictionary<ShortFormDTO, HashSet<string>> shortsSerialSerial = shortsSerial
                .Where(x => x.IsSerial).GroupBy(x => x.HelperString, new CustomShortTableProductSerialsCount())
                .Select(x => new { longForm = x.MaxBy(sf => sf.TableProductsId), count = x.Sum(sf => sf.Count) })
                .DistinctBy(sf => sf.longForm.HelperString, new CustomShortTableProductSerialsCount())
                .ToDictionary(key => key.longForm, entry => new HashSet<string>(entry.longForm.Serials));

            // Serial items are grouped again by product type and provider, with Gost and the
            // provider's address fields.
            Dictionary<ShortFormDTO, HashSet<string>> shortsNoNumberSerial = shortsSerial
                .Where(x => x.IsSerial).GroupBy(x => x.ProductTypeProvider, new CustomShortProductTypeProviderCount())
                .Select(x => new { longForm = x.MaxBy(sf => sf.TableProductsId), count = x.Sum(sf => sf.Count) })
                .DistinctBy(sf => sf.longForm.ProductTypeProvider, new CustomShortProductTypeProviderCount())
                .ToDictionary(key => key.longForm, entry => new HashSet<string>(entry.longForm.Serials));

            // Non-serial items are grouped by the same key as serial ones, so countable items of
            // one type and provider give one line.
            Dictionary<ShortFormDTO, HashSet<string>> shortsNoNumberCountable = shortsSerial
                .Where(x => x.IsSerial == false).GroupBy(x => x.ProductTypeProvider, new CustomShortProductTypeProviderCount())
                .Select(x => new { longForm = x.MaxBy(sf => sf.TableProductsId), count = x.Sum(sf => sf.Count) })
                .DistinctBy(sf => sf.longForm.ProductTypeProvider, new CustomShortProductTypeProviderCount())
                .ToDictionary(key => key.longForm, entry => new HashSet<string>(entry.longForm.Serials));


            // Output order is serial groups, then type/provider groups of serial items, then
            // countable groups.
            foreach (var item in shortsSerialSerial) shortForms.Add(item.Key);
            foreach (var item in shortsNoNumberSerial) shortForms.Add(item.Key);
            foreach (var item in shortsNoNumberCountable) shortForms.Add(item.Key);

            return shortForms;
        }
        private OuterTableLine ToOuter(ShortFormDTO shortInfoDTO) => new OuterTableLine
        {
            Number = shortInfoDTO.NoNumber ? Commented_NO_NUMBER_LINE : shortInfoDTO.Serials.First(),
            KodProduct = new KodProductLine { GostLocalCode = shortInfoDTO.Gost! },
            BusinessNumberProductType = shortInfoDTO.Provider.Mi08B12
        };

        /// <summary>
        /// Matches on product type, provider Inn and HelperString. The hash adds the hashes of
        /// those same fields, so equal items hash alike. Both arguments are dereferenced without a
        /// null check.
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
                (obj.HelperString is null ? new HashSet<int>().GetHashCode() : obj.HelperString.GetHashCode());
        }
        /// <summary>
        /// Also matches on Gost and the provider's Land, Lpunkt and Nul, so the same type from one
        /// provider at different addresses stays separate.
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
