namespace App
{
    /// <summary>
    /// One topic of the menu: a folder whose files become the questions.
    /// </summary>
    public class CollectionTopic
    {
        public string Path { get; set; }
        public string Name { get; set; }
    }
}
