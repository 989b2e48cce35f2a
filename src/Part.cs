namespace TELRERIX
{
    /// <summary>
    /// One library part, as written to an fpx line.
    /// </summary>
    class Part
    {
        public string Type { get; set; }
        public string Data { get; set; }
        public string FPName { get; set; }
        public string PhysicalDescription { get; set; }
        public string CaseCode { get; set; }
        public string Manufacturer { get; set; }
        public string PartNumber { get; set; }
        public string LogicalDescription { get; set; }
        public string Datasheet { get; set; }
        public int id { get; set; }
    }
}
