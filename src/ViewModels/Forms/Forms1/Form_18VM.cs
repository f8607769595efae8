/*
 * Provides the form 1.8 editor with option lists filtered to each provider's valid codes, plus the
 * regex patterns for their inputs. The operation codes come from a form 1.8 rule set, while the
 * document kinds share the 1.7–1.8 rule set. A new report built from a Reports collection starts
 * where the latest dated form 1.8 report ended.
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
    public class Form_18VM : BaseFormVM
    {
        public override string FormType { get { return "1.8"; } }

        //Codes
        public ObservableCollection<OperationCodeItem> OperationCodes
        {
            get
            {
                // A new filtered collection is built on every read, not cached.
                return new ObservableCollection<OperationCodeItem>(OperationCodesProvider.AllOperationCodes.Where(x => ValidOperationCodes.Contains(x.Code)));
            }
        }
        public ICollection<string> ValidOperationCodes { get => OperationCodesProvider.GetValidCodesForForm18(); }
        /// <summary>
        /// Matches "", one or two digits, or a lone dash, so "5" and "-" pass and "12a" fails. The
        /// new modifier hides the base pattern only when accessed through this type.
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
        /// Empty, "-", 1–15 and 19 pass, while "0" and "20" fail.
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

        public Form_18VM() : base() { }

        public Form_18VM(Report report) : base(report) { }

        public Form_18VM(in Reports reps) : base()
        {
            string formNum = FormType;
            // Only form 1.8 reports whose end period parses as a date count. The latest by date
            // becomes the start period, and with none the start period stays "".
            this.Report = new() { FormNum_DB = formNum, StartPeriod = { Value = reps.Report_Collection.Where(x => x.FormNum_DB == formNum && DateOnly.TryParse(x.EndPeriod_DB, out _)).OrderBy(x => DateOnly.Parse(x.EndPeriod_DB)).Select(x => x.EndPeriod_DB).LastOrDefault() ?? "" }, Reports = reps };
            // Runs after Report is assigned.
            InitializeUserControls();
            this.Reports = reps;
            // Built once Report and Reports are in place.
            this.SelectReportPopupVM = new(this);
        }
    }
}
