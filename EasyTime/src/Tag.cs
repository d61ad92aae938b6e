namespace EasyTime
{
    /// <summary>
    /// A label that the user puts on journal entries. Id int.MinValue marks a tag not saved yet.
    /// </summary>
    class Tag
    {
        public int Id { get; set; }

        public string Label { get; set; }

        public Tag(int id, string label)
        {
            Id = id;
            Label = label;
        }
    }
}
