/*
 * Lists the phone names linked to a plan name in the PlanTemplates table. The query runs through a
 * repository built on a DataContext created on first use, inside a no-lock transaction from
 * DataManager, and the names come back sorted alphabetically.
 */
using System;
using System.Collections.Generic;
using System.Data.Linq;
using System.Linq;
using ValsaVex.Db;
using ValsaVex.Maintenance.Data;

namespace ValsaVex.Maintenance
{
    public class PhonePlanTemplateList
    {
        private DataContext _clientContext;
        private DbRepository<PlanTemplates> _planTemplateRepository;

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

        public IList<string> GetPhoneNamesByPlanName(string planName)
        {
            // A null or empty planName throws ArgumentException before any query.
            ExtensionMethods.ThrowIfNullOrEmpty<ArgumentException>(planName, "planName is null or empty");

            using (DataManager.CreateNoLockTransaction())
            {
                // ToList runs inside the using block, so the query completes while the transaction
                // is still open.
                return PlanTemplateRepository.SelectAllOf(PlanTemplatesSelector.GetPhoneName(),
                    PlanTemplatesPredicate.PlanNameIs(planName))
                    .OrderBy(d => d).ToList();
            }
        }
    
    }
}
