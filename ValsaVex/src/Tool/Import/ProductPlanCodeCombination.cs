/*
 * Pairs one product code with one plan template code as strings.
 */
namespace ValsaVex.Tool.Import
{
  public  class ProductPlanCodeCombination
    {
        public string ProductCode { get; set; }        
        public string PlanTemplateCode { get; set; }
    }
}
