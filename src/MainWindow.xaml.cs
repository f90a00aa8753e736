using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using _garvaTec;

namespace App
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public partial class MainWindow : Window
    {
        /// <summary>
        /// A topic's colour is palette[pos % palette.Length], for its menu button and its test.
        /// </summary>
        private Color[] palette = new Color[] { Color.FromRgb(192, 57, 43), Color.FromRgb(41, 128, 185), Color.FromRgb(39, 174, 96), Color.FromRgb(142, 68, 173), Color.FromRgb(211, 84, 0) };
        /// <summary>
        /// One topic per subfolder of Topics with at least two files, sorted by name; a topic's pos
        /// is its index here.
        /// </summary>
        private List<CollectionTopic> topics = new List<CollectionTopic>();
        private Dictionary<string, int> highScores = new Dictionary<string, int>();
        /// <summary>
        /// One line per topic: the topic name, a tab, the high score.
        /// </summary>
        private string highScorePath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "highscores.txt");

        public MainWindow()
        {
            this.InitializeComponent();
            DirectoryInfo topicsDir = new DirectoryInfo(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Topics"));
            foreach (DirectoryInfo dir in topicsDir.GetDirectories().OrderBy(d => d.Name))
            {
                // TestScreen needs a second file for each question's other answer, so only folders
                // with at least two files, counted the way it lists them, become topics.
                if (dir.GetFiles("*.*", SearchOption.AllDirectories).Length > 1)
                    topics.Add(new CollectionTopic { Path = dir.FullName, Name = dir.Name });
            }
            if (File.Exists(highScorePath))
            {
                foreach (string line in File.ReadAllLines(highScorePath))
                {
                    string[] parts = line.Split('\t');
                    highScores[parts[0]] = int.Parse(parts[1]);
                }
            }
            showTopics();
        }

        private void showTopics()
        {
            TopicPanel.Children.Clear();
            for (int pos = 0; pos < topics.Count; pos++)
            {
                Button button = new Button();
                button.Width = 250;
                button.Height = 120;
                button.Margin = new Thickness(20);
                button.Background = new SolidColorBrush(palette[pos % palette.Length]);
                button.Foreground = Brushes.White;
                button.FontSize = 24;
                button.Content = new TextBlock { Text = topics[pos].Name + "\nHigh score " + getHighScore(pos), TextAlignment = TextAlignment.Center };
                button.Tag = pos;
                button.Click += TopicButton_Click;
                TopicPanel.Children.Add(button);
            }
        }

        private void TopicButton_Click(object sender, RoutedEventArgs e)
        {
            int pos = (int)((Button)sender).Tag;
            Color color = palette[pos % palette.Length];
            TestScreen screen = new TestScreen(topics[pos], pos, color);
            screen.Background = new SolidColorBrush(color);
            this.Content = screen;
        }

        /// <summary>
        /// Called by the result screen's OK: shows the menu again with the updated high scores.
        /// </summary>
        public void returnToMenu()
        {
            showTopics();
            this.Content = Menu;
        }

        private int getHighScore(int pos)
        {
            int score;
            return highScores.TryGetValue(topics[pos].Name, out score) ? score : 0;
        }

        /// <summary>
        /// Stores score as the topic's high score when it beats the stored one, and says whether it
        /// did.
        /// </summary>
        public bool writeHighScore(int pos, int score)
        {
            if (score <= getHighScore(pos))
                return false;
            highScores[topics[pos].Name] = score;
            File.WriteAllLines(highScorePath, highScores.Select(h => h.Key + "\t" + h.Value));
            return true;
        }

        // A running test pauses its countdown while the window is not active.
        private void Window_Deactivated(object sender, EventArgs e)
        {
            if (this.Content is TestScreen screen)
                screen.Pause();
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            if (this.Content is TestScreen screen)
                screen.Resume();
        }
    }
}
