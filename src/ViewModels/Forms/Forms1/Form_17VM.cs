/*
 * Provides the form 1.7 editor with filtered option lists and input patterns, and can start a new
 * report for that form. Each list getter asks a provider for its full catalogue and keeps only the
 * codes that provider marks valid. The Reports constructor sets the new report's start period from
 * the latest recorded end period of form 1.7.
 */
using Client_App.ViewModels.Forms.Forms1.Items;
using Client_App.ViewModels.Forms.Forms1.Providers;
using Models.Collections;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace Client_App.ViewModels.Forms.Forms1
{
    public class Form_17VM : BaseFormVM
    {
        public override string FormType { get { return "1.7"; } }

        //Codes
        public ObservableCollection<OperationCodeItem> OperationCodes
        {
            get
            {
                // Every read calls the provider again and returns a new collection.
                return new ObservableCollection<OperationCodeItem>(OperationCodesProvider.AllOperationCodes.Where(x => ValidOperationCodes.Contains(x.Code)));
            }
        }
        public ICollection<string> ValidOperationCodes { get => OperationCodesProvider.GetValidCodesForForm17(); }
        /// <summary>
        /// Accepts an empty string, one or two digits, or "-": "07" passes, "123" fails. Because it
        /// is declared with new, callers see it only through this type.
        /// </summary>
        public new string OperationCodePattern { get => @"^(?:\d{0,2}|-)$"; }

        //DocumentVids
        public ObservableCollection<DocumentVidItem> DocumentVids
        {
            get
            {
                return new ObservableCollection<DocumentVidItem>(DocumentVidProvider.AllDocumentVids.Where(x => ValidDocumentVids.Contains(x.DisplayCode)));
            }
        }
        public ICollection<string> ValidDocumentVids { get => DocumentVidProvider.GetValidCodesForForms17To18(); }
        /// <summary>
        /// Accepts empty, "-", 1 through 15, or 19, so "16" fails.
        /// </summary>
        public new string DocumentVidPattern { get => @"^(-|[1-9]|1[0-5]|19)?$"; }

        // RefineOrSortRAO Type Codes
        public ObservableCollection<RefineOrSortRAOCodeItem> RefineOrSortRAOCodes
        {
            get
            {
                return new ObservableCollection<RefineOrSortRAOCodeItem>(RefineOrSortRAOCodeProvider.AllRefineOrSortRAOCodes.Where(x => ValidRefineOrSortRAOCodes.Contains(x.Code)));
            }
        }
        public ICollection<string> ValidRefineOrSortRAOCodes { get => RefineOrSortRAOCodeProvider.GetValidCodes(); }
        public new string RefineOrSortRAOCodePattern { get => @"^(?:\d{0,2}|-)$"; }

        public Form_17VM() : base() { }

        public Form_17VM(Report report) : base(report) { }

        public Form_17VM(in Reports reps) : base()
        {
            string formNum = FormType;
            // Keeps form 1.7 end periods that parse as dates, sorts them by date and takes the
            // last, so 2022 and 2023 end dates give the 2023 string. If none parse, the start
            // period is "".
            this.Report = new() { FormNum_DB = formNum, StartPeriod = { Value = reps.Report_Collection.Where(x => x.FormNum_DB == formNum && DateOnly.TryParse(x.EndPeriod_DB, out _)).OrderBy(x => DateOnly.Parse(x.EndPeriod_DB)).Select(x => x.EndPeriod_DB).LastOrDefault() ?? "" }, Reports = reps };
            // Report is already set when controls are initialized.
            InitializeUserControls();
            this.Reports = reps;
            // The popup is created last, after Report and Reports are assigned.
            this.SelectReportPopupVM = new(this);
        }
    }
}
