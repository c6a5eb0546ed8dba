/*
 * Looks up phone plan names and PhonePlan rows, mostly for the carrier named in ElteraCarrierName.
 * The Eltera methods work in two steps: they first collect plan names from PlanTemplates rows
 * matching carrier, plan id, value, category or phone, then load PlanLists rows whose names are in
 * that set, sorted by name. When the first step finds nothing they return an empty list without
 * running the second query. Both repositories share one DataContext created on first use, and most
 * lookups run inside a no-lock transaction from DataManager.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using ValsaVex.Db;
using ValsaVex.Inventory;
using ValsaVex.Maintenance.Data;

namespace ValsaVex.Maintenance
{
    public class PhonePlanList
    {
        /// <summary>
        /// Passed to CarrierNameLike in every Eltera query of this class.
        /// </summary>
        private const string ElteraCarrierName = "Eltera";
        /// <summary>
        /// Passed with the literal "outright" to OutrightCategoryAndCategoryNameLike in both
        /// repayment queries.
        /// </summary>
        private const string RepaymentCategoryName = "repay";
        private StockList _stockList = null;
        private DataContext _clientContext;
        private DbRepository<PlanTemplates> _planTemplateRepository;
        private DbRepository<PlanLists> _planListRepository;

        /// <summary>
        /// Created on first access and kept for the life of this instance.
        /// </summary>
        public StockList StockList
        {
            get
            {
                if (_stockList == null)
                {
                    _stockList = new StockList();
                }
                return _stockList;
            }
        }

        /// <summary>
        /// One DataContext per instance, shared by both repositories, so the two steps of a lookup
        /// read through the same context.
        /// </summary>
        private DataContext ClientContext
        {
            get
            {
                if (_clientContext == null)
                {
                    _clientContext = DbFactory.Instance.CreateClientDataContext();
                }
                return _clientContext;
            }
        }

        private DbRepository<PlanTemplates> PlanTemplateRepository
        {
            get
            {
                if (_planTemplateRepository == null)
                {
                    _planTemplateRepository = new DbRepository<PlanTemplates>(ClientContext);
                }
                return _planTemplateRepository;
            }
        }

        private DbRepository<PlanLists> PlanListRepository
        {
            get
            {
                if (_planListRepository == null)
                {
                    _planListRepository = new DbRepository<PlanLists>(ClientContext);
                }
                return _planListRepository;
            }
        }

        /// <summary>
        /// Builds the query by adding one Where per supplied filter; null, empty or whitespace
        /// strings and null numbers leave that filter out, so passing nothing returns every
        /// distinct plan name.
        /// </summary>
        public IEnumerable<string> FindPlanNames(string carrierName, string categoryName, short? contractPeriod, string type, float? value, string networkType)
        {
            IQueryable<PlanTemplates> query = PlanTemplateRepository.AsQueryable();

            if (!string.IsNullOrWhiteSpace(carrierName))
            {
                query = query.Where(PlanTemplatesPredicate.CarrierNameIs(carrierName));
            }

            if (!string.IsNullOrWhiteSpace(categoryName))
            {
                query = query.Where(PlanTemplatesPredicate.CategoryNameIs(categoryName));
            }

            if (contractPeriod.HasValue)
            {
                query = query.Where(PlanTemplatesPredicate.ContractPeriodIs(contractPeriod.Value));
            }

            if (!string.IsNullOrWhiteSpace(type))
            {
                query = query.Where(PlanTemplatesPredicate.TypeIs(type));
            }

            if (value.HasValue)
            {
                query = query.Where(PlanTemplatesPredicate.PlanValueIs(value.Value));
            }

            if (!string.IsNullOrWhiteSpace(networkType))
            {
                query = query.Where(PlanTemplatesPredicate.NetworkTypeIs(networkType));
            }

            // Distinct drops plan names repeated across templates, and ToList runs the query
            // before returning.
            return query.Select(PlanTemplatesSelector.GetPlanName())
                .Distinct()
                .ToList();
        }
       
        public IList<PhonePlan> GetElteraPlans(string planId, float planValue, short contractPeriod)
        {
            // A null or empty planId throws ArgumentException before any transaction is opened.
            ExtensionMethods.ThrowIfNullOrEmpty<ArgumentException>(planId, "planId is null or empty");

            //get list of plan names where carrier is eltera and planid
            //get plans from planlist where plan names and value exists in list of plan names
            using (DataManager.CreateNoLockTransaction())
            {
                IList<string> planNames = null;
                // A contractPeriod of 0 means no contract filter here and again in the second
                // step; any other value must match in both.
                if (contractPeriod == 0)
                {
                    // Example: value 30 with period 0 matches templates of every contract period;
                    // period 24 keeps only those with period 24.
                    planNames = PlanTemplateRepository.SelectAllOf(PlanTemplatesSelector.GetPlanName(),
                    PlanTemplatesPredicate.CarrierNameLike(ElteraCarrierName),
                    PlanTemplatesPredicate.ElteraPlanIdIs(planId),
                    PlanTemplatesPredicate.PlanValueIs(planValue));
                }
                else
                {
                    planNames = PlanTemplateRepository.SelectAllOf(PlanTemplatesSelector.GetPlanName(),
                    PlanTemplatesPredicate.CarrierNameLike(ElteraCarrierName),
                    PlanTemplatesPredicate.ElteraPlanIdIs(planId),
                    PlanTemplatesPredicate.PlanValueIs(planValue),
                    PlanTemplatesPredicate.ContractPeriodIs(contractPeriod));

                }
                

                if (planNames == null || planNames.Count == 0)
                {
                    return new List<PhonePlan>();
                }

                IList<PhonePlan> planNameList = null;
                if(contractPeriod == 0)
                {
                    // The second step matches plan names and the same planValue, so a listed plan
                    // with the right name but another value is left out; ToList runs it while the
                    // transaction is still open.
                    planNameList = PlanListRepository.SelectAllOf(PlanListsSelector.GetPhonePlan(),
                        PlanListsPredicate.NamesAre(planNames),
                        PlanListsPredicate.ValueIs(planValue))
                        .OrderBy(d => d.Name)
                        .ToList();
                }                
                else
                {
                    planNameList = PlanListRepository.SelectAllOf(PlanListsSelector.GetPhonePlan(),
                        PlanListsPredicate.NamesAre(planNames),
                        PlanListsPredicate.ValueIs(planValue),
                        PlanListsPredicate.ContractPeriodIs(contractPeriod))
                        .OrderBy(d => d.Name)
                        .ToList();
                }

                

                return planNameList;
            }
        }

        public IList<PhonePlan> GetAllElteraRepaymentPlans()
        {
            using (DataManager.CreateNoLockTransaction())
            {
                // Only carrier and the repayment category predicate apply here; there is no plan
                // id, value or contract period filter.
                IList<string> planNames = PlanTemplateRepository.SelectAllOf(PlanTemplatesSelector.GetPlanName(),
                    PlanTemplatesPredicate.CarrierNameLike(ElteraCarrierName),
                    PlanTemplatesPredicate.OutrightCategoryAndCategoryNameLike(RepaymentCategoryName,"outright"));

                if (planNames == null || planNames.Count == 0)
                {
                    return new List<PhonePlan>();
                }

                IList<PhonePlan> planNameList = null;
               
                // Every PlanLists row whose name was found is returned, whatever its value or
                // contract period.
                planNameList = PlanListRepository.SelectAllOf(PlanListsSelector.GetPhonePlan(),
                    PlanListsPredicate.NamesAre(planNames))
                    .OrderBy(d => d.Name)
                    .ToList();           
                

                

                return planNameList;
            }
        }

        /// <summary>
        /// The contract period is applied in both steps, 0 included, unlike GetElteraPlans.
        /// Returns an empty list when no template matches.
        /// </summary>
        public IList<PhonePlan> GetElteraRepaymentPlansByContractPeriodAndPhoneName(short contractPeriod, string phoneName)
        {
            using (DataManager.CreateNoLockTransaction())
            {
                // Templates must also match phoneName; the phone filter applies only in this first
                // step.
                IList<string> planNames = PlanTemplateRepository.SelectAllOf(PlanTemplatesSelector.GetPlanName(),
                    PlanTemplatesPredicate.CarrierNameLike(ElteraCarrierName),
                    PlanTemplatesPredicate.ContractPeriodIs(contractPeriod),
                    PlanTemplatesPredicate.PhoneNameIs(phoneName),
                    PlanTemplatesPredicate.OutrightCategoryAndCategoryNameLike(RepaymentCategoryName, "outright"));

                if (planNames == null || planNames.Count == 0)
                {
                    return new List<PhonePlan>();
                }

                IList<PhonePlan> planNameList = null;
                
                // The second step filters by names and contract period only, with no value or
                // phone filter.
                planNameList = PlanListRepository.SelectAllOf(PlanListsSelector.GetPhonePlan(),
                    PlanListsPredicate.NamesAre(planNames),
                    PlanListsPredicate.ContractPeriodIs(contractPeriod))
                    .OrderBy(d => d.Name)
                    .ToList();
                

                return planNameList;
            }
        }

        public string GetCategoryNameByName(string planName)
        {
            ExtensionMethods.ThrowIfNullOrEmpty<ArgumentException>(planName, "planName is null or empty");

            using (DataManager.CreateNoLockTransaction())
            {
                // Returns the category name of the PlanLists row whose name equals planName.
                return PlanListRepository.SelectSingleOf(PlanListsSelector.GetCategoryName(), PlanListsPredicate.NameIs(planName));
            }
        }
    }
}
