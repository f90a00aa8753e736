/*
 * Runs a timed two-choice quiz over the files under a topic's folder, using each file name as an
 * answer and loading each file as an image. After the Loaded handler sizes the layout and collects
 * the files, the start button calls startTest, which builds question 0 and starts a countdown
 * timer. A click or the end of the countdown reaches assignAnswer, which scores the answer,
 * adjusts the hearts and picks the next state. A short wait timer then either builds the next
 * question or shows the result screen. STATE, the heart counters and can_be_aclick are shared by
 * all the mouse and timer handlers, so they depend on this order.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using System.Windows.Shapes;
using App;
using System.IO;
using System.Diagnostics;

namespace _garvaTec
{
    /// <summary>
    /// Interaction logic for TestScreen.xaml
    /// </summary>
    public partial class TestScreen : UserControl
    {
        /// <summary>
        /// Question flow: START_SCREEN until start is clicked, IN_QUESTION_ASKING while the
        /// countdown runs, then SHOW_TRUE_FALSE or SHOW_RESULT during the pause after an answer,
        /// chosen by assignAnswer and acted on by waitTimerTick.
        /// </summary>
        private enum STATE { START_SCREEN, IN_QUESTION_ASKING, SHOW_TRUE_FALSE, SHOW_RESULT }
        /// <summary>
        /// NONE means no answer; Solution is only ever set to ONE or TWO, so a NONE answer from a
        /// timeout is always scored wrong.
        /// </summary>
        private enum ANSWER { NONE, ONE, TWO}
        /// <summary>
        /// ONE_IMG_TWO_TEXT shows one image on canvas_1 with two name labels; ONE_TEXT_TWO_IMG
        /// shows one name on canvas_2 with two images to choose from.
        /// </summary>
        private enum QUESTION_TYPE { ONE_IMG_TWO_TEXT, ONE_TEXT_TWO_IMG }
        /// <summary>
        /// Filled in the same order as info, so name[k] is the correct answer for the file info[k].
        /// </summary>
        private List<string> name = new List<string>();
        private Random rnd = new Random();
        private CollectionTopic topic;
        private System.Windows.Media.Color color;
        private int pos;
        private DirectoryInfo dirInfo;
        private FileInfo[] info;
        private Image[] LoveImage;
        /// <summary>
        /// Full hearts, from 0 to 5; heart k in LoveImage is visible while life is above k.
        /// </summary>
        private int life = 5;
        /// <summary>
        /// Set on mouse down and cleared when the pointer leaves, and also by startTest and
        /// SubmitAnswer when they act on it, so only a press followed by a release on the same
        /// element counts.
        /// </summary>
        private bool can_be_aclick = false;
        private ANSWER Answer = ANSWER.NONE;
        private ANSWER Solution = ANSWER.NONE;
        private QUESTION_TYPE QuestionType;
        /// <summary>
        /// Correct answers given while below five hearts since the last heart was lost or regained;
        /// five of them give back one heart.
        /// </summary>
        private int smallLife = 0;
        private int questionIndex = 0;
        private int trueQuestion = 0;
        /// <summary>
        /// Countdown timer that ticks every deltaUpdate ms; count times deltaUpdate is the elapsed
        /// time, so with 10 and 5000 a question ends after 500 ticks.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer dispatcherTimer = new System.Windows.Threading.DispatcherTimer();
        /// <summary>
        /// Keeps the solution tick on screen for 600 ms after an answer before moving on.
        /// </summary>
        private System.Windows.Threading.DispatcherTimer waitTimer = new System.Windows.Threading.DispatcherTimer();
        int count = 0;
        int duration = 5000;
        int deltaUpdate = 10;
        private Image TrueImage;
        private STATE State = STATE.START_SCREEN;
        public TestScreen(CollectionTopic topic, int pos, System.Windows.Media.Color color)
        {
            this.pos = pos;
            this.topic = topic;
            this.color = color;
            this.InitializeComponent();
        }
        void getFilesInfo() // get Name File
        {
            // Searches topic.Path and all of its subfolders, and every file found becomes one
            // question.
            dirInfo = new System.IO.DirectoryInfo(this.topic.Path);
            info = dirInfo.GetFiles("*.*", SearchOption.AllDirectories);
            for (int i = 0; i < info.Length; i++)
            {
                name.Add(System.IO.Path.GetFileNameWithoutExtension(info[i].Name));
            }
        }

        private void UserControl_Loaded(object sender, RoutedEventArgs e)
        {

            // Splits the height into ninths: one for the status bar, five for the image and
            // question, three for the answers. With 900 that gives 100, 500 and 300, and the child
            // canvases get the 800 below the status bar.
            double globalHeight = GlobalStack.ActualHeight;

            this.StatusGrid.Height = globalHeight * (1.0 / 9.0);

            double globalChildHeight = globalHeight - this.StatusGrid.Height;

            this.GridParent.Height = this.canvas_1.Height = this.canvas_2.Height = StartScreen.Height = globalChildHeight;

            double vitalHeight = globalHeight * (5.0 / 9.0);

            this.ImageBoundedBorder.Height = vitalHeight;
            // Inside the border, minus its padding, the image takes four fifths and the question
            // label one fifth; with 500 and no padding that is 400 and 100.
            double remainHeight = vitalHeight - this.ImageBoundedBorder.Padding.Top - this.ImageBoundedBorder.Padding.Bottom;
            this.ImageBoundedBorder.Width = this.StatusGrid.ActualWidth * (1.0 / 2.0);
            this.image.Height = 4.0 * remainHeight / 5.0;
            this.Question.Height = remainHeight / 5.0;

            this.AnswerZone.Height = globalHeight * 3.0 / 9.0;
            // The progress bar is at most 200 wide (see UpdateTimer), so a left margin of half the
            // width minus 100 centers it.
            this.TimeProgress.Margin = new Thickness(this.StatusGrid.ActualWidth / 2 - 100, 0, 0, 0);
            getFilesInfo();

            for (int i = 0; i < info.Length; i++)
            {
                System.Diagnostics.Trace.WriteLine(info[i].Name);
            }
            dispatcherTimer.Tick += dispatcherTimer_Tick;
            dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, deltaUpdate);
            waitTimer.Tick += waitTimerTick;
            // Order matters: minusLife hides LoveImage[life] after decrementing and AddSmallLife
            // shows LoveImage[life - 1] after incrementing, so hearts go from the last one first.
            LoveImage = new Image[5] { Love0,Love1,Love2,Love3,Love4 };
            StartScreen.Visibility = Visibility.Visible;
            
        }

        /// <summary>
        /// Hover highlight: the answer borders get a translucent grey overlay, while the start and
        /// OK buttons turn white with the topic color as text.
        /// </summary>
        private void AnswerButtonMove(object sender, MouseEventArgs e)
        {
            if (sender == BorderAnswer1)
                event_border_answer1.Background = new SolidColorBrush(Color.FromArgb(44,44,44,44));
            else if (sender == BorderAnswer2)
                event_border_answer2.Background = new SolidColorBrush(Color.FromArgb(44, 44, 44, 44));
            if (sender == BorderAnswer3)
                event_border_3.Background = new SolidColorBrush(Color.FromArgb(44, 44, 44, 44));
            else if (sender == BorderAnswer4)
                event_border_4.Background = new SolidColorBrush(Color.FromArgb(44, 44, 44, 44));
            else if (sender == BorderStart)
            {
                BorderStart.Background = new SolidColorBrush(Color.FromRgb(255, 255, 255));
                LabelStart.Foreground = new SolidColorBrush(color);
            }
            else if (sender == BorderOK)
            {
                BorderOK.Background = new SolidColorBrush(Color.FromRgb(255, 255, 255));
                LabelOK.Foreground = new SolidColorBrush(color);
            }
        }
        /// <summary>
        /// Undoes the hover look. Because can_be_aclick is cleared first, the call to
        /// AnswerButtonUp only restores the pressed height, without submitting or starting
        /// anything.
        /// </summary>
        private void AnswerButtonLeave(object sender, MouseEventArgs e)
        {
            if (sender == BorderAnswer1)
                event_border_answer1.Background = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));
            else if (sender == BorderAnswer2)
                event_border_answer2.Background = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));
            else if (sender == BorderAnswer3)
                event_border_3.Background = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));
            else if (sender == BorderAnswer4)
                event_border_4.Background = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));
            else if (sender == BorderStart)
            {
                BorderStart.Background = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));
                LabelStart.Foreground = new SolidColorBrush(Color.FromRgb(255, 255, 255));
            }
            else if (sender == BorderOK)
            {
                BorderOK.Background = new SolidColorBrush(Color.FromArgb(0, 0, 0, 0));
                LabelOK.Foreground = new SolidColorBrush(Color.FromRgb(255, 255, 255));
            }
            can_be_aclick = false;
            AnswerButtonUp(sender, null);
        }


        /// <summary>
        /// Marks the start of a click and enlarges the pressed answer by 5: 80 to 85 for text
        /// answers, 165 to 170 for image answers. AnswerButtonUp puts the heights back.
        /// </summary>
        private void AnswerButtonDown(object sender, MouseButtonEventArgs e)
        {
            can_be_aclick = true;
            if (sender == BorderAnswer1)
                BorderAnswer1.Height = 85;
            else if (sender == BorderAnswer2)
                BorderAnswer2.Height = 85;
            if (sender == BorderAnswer3)
                BorderAnswer3.Height = 170;
            else if (sender == BorderAnswer4)
                BorderAnswer4.Height = 170;
        }
        /// <summary>
        /// Builds question i from info[i] and name[i], with one other random file as the wrong
        /// choice, and puts the correct one in a random slot recorded in Solution.
        /// </summary>
        private void generateNewQuestion(int i)
        {
            CountQuestion.Content = "Question " + (i+1) + " / " + info.Length;
            // generate question
            QuestionType = rnd.Next(2) == 1 ? QUESTION_TYPE.ONE_IMG_TWO_TEXT : QUESTION_TYPE.ONE_TEXT_TWO_IMG;

            // Draws the wrong choice until it differs from i, so at least two files are needed.
            int a;
            do
            {
                a = rnd.Next(info.Length);
            } while (a == i);
    
            // ONE puts the correct item in the first slot (BorderAnswer1 or BorderAnswer3), and
            // TWO puts it in the second.
            Solution = rnd.Next(2) == 0 ? ANSWER.ONE : ANSWER.TWO;

            // image each case
            if (QuestionType == QUESTION_TYPE.ONE_IMG_TWO_TEXT)
            {
                // get image
                image.Source = new BitmapImage(new Uri(info[i].FullName));


                // XU LI TEXT
                if (Solution == ANSWER.ONE )
                {
                    LabelAnswer1.Content = name[i];
                    LabelAnswer2.Content = name[a];
                }
                else
                {
                    LabelAnswer1.Content = name[a];
                    LabelAnswer2.Content = name[i];
                }

                // SHOW
                canvas_2.Visibility = Visibility.Hidden;
                canvas_1.Visibility = Visibility.Visible;
            }
            else
            {
                QuestionLabel.Content = "I am " + (("ueoaiUEOAI".Contains(this.name[i][0])) ? "an ":"a " ) + this.name[i] + ", where am I ?";

                if (Solution == ANSWER.ONE)
                {
                    ImageAns3.Source = new BitmapImage(new Uri(info[i].FullName));
                    ImageAns4.Source = new BitmapImage(new Uri(info[a].FullName));
                }
                else
                {
                    ImageAns3.Source = new BitmapImage(new Uri(info[a].FullName));
                    ImageAns4.Source = new BitmapImage(new Uri(info[i].FullName));
                }
                canvas_1.Visibility = Visibility.Hidden;
                canvas_2.Visibility = Visibility.Visible;
            }

        }


        /// <summary>
        /// Release handler: borders 1 and 3 submit ONE and borders 2 and 4 submit TWO, with
        /// SubmitAnswer checking can_be_aclick. Start goes through startTest, which checks it too,
        /// and OK returns to the menu only after a press on it.
        /// </summary>
        private void AnswerButtonUp(object sender, MouseButtonEventArgs e)
        {
            if (sender == BorderAnswer1)
            {
                BorderAnswer1.Height = 80;
                SubmitAnswer(ANSWER.ONE);
            }
            else if (sender == BorderAnswer2)
            {
                BorderAnswer2.Height = 80;
                SubmitAnswer(ANSWER.TWO);
            }
                
            if (sender == BorderAnswer3)
            {
                BorderAnswer3.Height = 165;
                SubmitAnswer(ANSWER.ONE);
            }
            else if (sender == BorderAnswer4)
            {
                BorderAnswer4.Height = 165;
                SubmitAnswer(ANSWER.TWO);
            }
            else if (sender == BorderStart)
            {
                this.startTest();
            }
            else if (sender == BorderOK && can_be_aclick == true)
            {
                ((MainWindow)(Application.Current.MainWindow)).returnToMenu();
            }
        }

        /// <summary>
        /// Always returns true. At five hearts nothing changes; below five, every fifth call
        /// restores one heart, so life 3 with smallLife 4 becomes life 4 with smallLife 0 and shows
        /// LoveImage[3].
        /// </summary>
        bool AddSmallLife()
        {
            // nếu mạng đủ thì return luôn
            if (this.life == 5)
                return true;
            else
            {
                this.smallLife++;
                if(this.smallLife == 5)
                {
                    this.smallLife = 0;
                    this.life++;
                    LoveImage[life - 1].Visibility = Visibility.Visible;
                }
                return true;
            }
        }
        /// <summary>
        /// Returns false only when no hearts were left before the call. Otherwise it removes one
        /// heart, resets progress toward a bonus heart and hides the heart at the new index, so
        /// going from 5 to 4 hides LoveImage[4].
        /// </summary>
        bool minusLife()
        {
            if (this.life <= 0)
                return false;
            else
            {
                this.life--;
                this.smallLife = 0;
                LoveImage[life].Visibility = Visibility.Hidden;
                return true;
            }
        }
        /// <summary>
        /// Acts only on a completed click on start. It sets the state before building question 0,
        /// so answers are accepted once the countdown runs.
        /// </summary>
        private void startTest()
        {
            if (!can_be_aclick)
                return;
            can_be_aclick = false;
            StartScreen.Visibility = Visibility.Hidden;
            this.life = 5;
            this.State = STATE.IN_QUESTION_ASKING;
            generateNewQuestion(0);
            startTimer();
        }
        /// <summary>
        /// Clearing the flag makes one click submit once. Answers count only while asking, so
        /// clicks during the 600 ms pause or on the result screen are ignored. The countdown stops
        /// before scoring so it cannot also time out.
        /// </summary>
        private void SubmitAnswer(ANSWER a)
        {
            if (!can_be_aclick)
                return;
            can_be_aclick = false;
            Trace.WriteLine("Submit Answer : " + a + ", is " + (a==Solution));
            if (State == STATE.IN_QUESTION_ASKING)
            {
                StopTimer();
                this.assignAnswer(a);
            }
        }

        /// <summary>
        /// Centers Tick_Image on the correct answer's border. TransformToAncestor gives the
        /// border's top left in GridParent, so a border at (100, 50) that is 200 by 80, with a 40
        /// by 40 tick, gives a margin of (180, 70).
        /// </summary>
        private void showSolution()
        {
            if (QuestionType == QUESTION_TYPE.ONE_IMG_TWO_TEXT)
            {
                if(Solution == ANSWER.ONE)
                {
                    var p = BorderAnswer1.TransformToAncestor(GridParent).Transform(new Point(0, 0));
                    this.Tick_Image.Margin = new Thickness(p.X + BorderAnswer1.Width/2 - Tick_Image.Width/2, p.Y + BorderAnswer1.Height/2 - Tick_Image.Height/2, 0,0);
                }
                else
                {
                    var p = BorderAnswer2.TransformToAncestor(GridParent).Transform(new Point(0, 0));
                    this.Tick_Image.Margin = new Thickness(p.X + BorderAnswer2.Width / 2 - Tick_Image.Width / 2, p.Y + BorderAnswer2.Height / 2 - Tick_Image.Height / 2, 0, 0);
                }    
            }
            else
            {
                if(Solution == ANSWER.ONE)
                {
                    var p = BorderAnswer3.TransformToAncestor(GridParent).Transform(new Point(0, 0));
                    this.Tick_Image.Margin = new Thickness(p.X + BorderAnswer3.Width / 2 - Tick_Image.Width / 2, p.Y + BorderAnswer3.Height / 2 - Tick_Image.Height / 2, 0, 0);
                }
                else
                {
                    var p = BorderAnswer4.TransformToAncestor(GridParent).Transform(new Point(0, 0));
                    this.Tick_Image.Margin = new Thickness(p.X + BorderAnswer4.Width / 2 - Tick_Image.Width / 2, p.Y + BorderAnswer4.Height / 2 - Tick_Image.Height / 2, 0, 0);
                }
                
            }
            this.Tick_Image.Visibility = Visibility.Visible;
            this.TimeProgress.Visibility = Visibility.Hidden;
                   
        }
        private void hideSolution()
        {
            this.Tick_Image.Visibility = Visibility.Hidden;
        }
        /// <summary>
        /// Shared end of a question for clicks and timeouts. A right answer raises the score and
        /// the bonus-heart count, while a wrong or missing one costs a heart. SHOW_RESULT follows
        /// when the hearts were already gone or this was the last file; otherwise SHOW_TRUE_FALSE
        /// follows.
        /// </summary>
        private void assignAnswer(ANSWER a)
        {
            this.showSolution();
            if(a == Solution)
            {
                this.AddSmallLife();
                ++trueQuestion;
                Score.Content = "Score " + trueQuestion;
                if (questionIndex != info.Length - 1)
                    State = STATE.SHOW_TRUE_FALSE;
                else State = STATE.SHOW_RESULT;
            }
            else
            {
                if (!this.minusLife())
                    State = STATE.SHOW_RESULT;
                else
                {
                    if (questionIndex != info.Length - 1)
                        State = STATE.SHOW_TRUE_FALSE;
                    else State = STATE.SHOW_RESULT;
                }
            }
            // waitTimerTick stops this timer after handling the state, so it fires once per
            // answer.
            waitTimer.Interval = TimeSpan.FromMilliseconds(600);
            waitTimer.Start();
        }
        private void waitTimerTick(object sender, EventArgs e)
        {
            this.hideSolution();
            switch (State)
            {
                case STATE.SHOW_TRUE_FALSE:
                    {
                        CountQuestion.Content = "Question " + (questionIndex + 1) + " / " + info.Length;
                        State = STATE.IN_QUESTION_ASKING;
                        // questionIndex is advanced before the question is built, so assignAnswer
                        // later sees the new index when checking for the last file.
                        generateNewQuestion(++questionIndex);
                        startTimer();
                        break;
                    }
                case STATE.SHOW_RESULT:
                    {
                        Trace.WriteLine("You finish the test with " + trueQuestion + " true question");
                        this.showResult();
                        break;
                    }
            }
            waitTimer.Stop();
        }
        /// <summary>
        /// Restarts the countdown from zero, stopping it first if it is already running.
        /// </summary>
        private void startTimer()
        {
            if (dispatcherTimer.IsEnabled)
            {
                dispatcherTimer.Stop();
            }
            count = 0;
            TimeProgress.Visibility = Visibility.Visible;
            dispatcherTimer.Interval = new TimeSpan(0, 0, 0, 0, deltaUpdate);
            dispatcherTimer.Start();
        }

        /// <summary>
        /// Called when the countdown runs out; a question still open is scored as a missing answer.
        /// </summary>
        private void OnEndTimer()
        {
            if (State == STATE.IN_QUESTION_ASKING)
            {
                Trace.WriteLine("End timer but not submit answer");
                this.assignAnswer(ANSWER.NONE);
            }
        }

        private void StopTimer()
        {
            if (dispatcherTimer.IsEnabled)
            {
                dispatcherTimer.Stop();
            }
            count = 0;
        }

        /// <summary>
        /// Maps elapsed time to the bar width: full 200 at zero, shrinking linearly. For example,
        /// 2500 of 5000 ms gives 100, and anything past 5000 is clamped to 0.
        /// </summary>
        private void UpdateTimer(int millisecond)
        {
            double val = duration - millisecond;
            if (val < 0)
            {
                val = 0;
            }
            TimeProgress.Width = val / duration * 200;
        }

        /// <summary>
        /// Elapsed time is counted in ticks rather than measured, so a late tick still adds only
        /// deltaUpdate.
        /// </summary>
        private void dispatcherTimer_Tick(object sender, EventArgs e)
        {
            Trace.WriteLine(count);
            count++;
            UpdateTimer(count * deltaUpdate);

            if (count * deltaUpdate >= duration)
            {
                count = 0;
                dispatcherTimer.Stop();
                OnEndTimer();
            }
        }
        /// <summary>
        /// Shows the score over the file count, such as 7 / 10. The highscore element is shown only
        /// when writeHighScore returns true for this pos.
        /// </summary>
        private void showResult()
        {
            this.canvas_1.Visibility = Visibility.Hidden;
            this.canvas_2.Visibility = Visibility.Hidden;
            this.ScoreBoard.Content = this.trueQuestion + " / " + this.info.Length;
            if (((MainWindow)(Application.Current.MainWindow)).writeHighScore(this.pos, trueQuestion))
                this.highscore.Visibility = Visibility.Visible;
            else
                this.highscore.Visibility = Visibility.Collapsed;
            ResultScreen.Visibility = Visibility.Visible;
        }


        /// <summary>
        /// Stops the countdown but keeps count, so Resume continues from the same elapsed time.
        /// </summary>
        public void Pause()
        {
            dispatcherTimer.Stop();
        }
        /// <summary>
        /// Restarts the countdown only while a question is open, so resuming on the start, pause or
        /// result screen leaves it stopped.
        /// </summary>
        public void Resume()
        {
            if (State == STATE.IN_QUESTION_ASKING)
                dispatcherTimer.Start();
        }
    }
}
