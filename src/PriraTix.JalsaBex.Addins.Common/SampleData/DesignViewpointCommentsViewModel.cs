/*
 * Prepares a ViewpointCommentsViewModel for design-time display with one lead comment and three
 * further sample comments. The lead comment is passed to the base constructor and carries both
 * thumbnail and snapshot image addresses. The three extra comments carry thumbnails but no
 * snapshot, so both layouts can be seen. After the base constructor runs, the constructor
 * collapses the comment list, builds the sample comments, wraps each Comment in a CommentViewModel
 * and appends them to ExpandingComments in list order. The extra comments are dated one year apart
 * going backwards, which gives the list a spread of ages.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using PriraTix.JalsaBex.Addins.Common.Extensions;
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;

namespace PriraTix.JalsaBex.Addins.Common.SampleData
{
    public class DesignViewpointCommentsViewModel : ViewpointCommentsViewModel
    {
        /// <summary>
        /// The lead comment is dated 2017, a year after the newest extra comment below, so it is
        /// the most recent item shown. It carries the only SnapshotUrl in the sample data.
        /// </summary>
        public DesignViewpointCommentsViewModel() 
            : base(new Comment
            {
                AuthorTitle = "Alex Sample 1 (Snipa)",
                AuthorEmail = "alex.sample@mail.example",
                Date = new DateTime(2017, 1, 20),
                Value = "Kielbasa cow burgdoggen, jerky boudin ham hock ground round capicola turkey buffalo pork loin leberkas salami short loin pig. Strip steak bresaola boudin tri-tip, kielbasa pork spare ribs pork loin pastrami salami alcatra porchetta jowl t-bone. Porchetta frankfurter ribeye tongue, pancetta jowl biltong ground round. Meatball tongue beef ribs kevin chicken porchetta tail pastrami t-bone rump meatloaf spare ribs. Landjaeger cupim shank, andouille chuck jowl jerky. Cupim tri-tip pork loin, drumstick chuck andouille pork chop turducken sausage kevin sirloin. Meatloaf short loin chuck rump, pancetta buffalo chicken shoulder filet mignon.",
                AuthorAvatarUrl = "https://avatars.example/sample-author.png",
                ThumbnailUrl = "https://i.guim.co.uk/img/static/sys-images/Guardian/Archive/Search/2012/8/8/1344443411911/Jean-Claude-Van-Damme-008.jpg?w=700&q=55&auto=format&usm=12&fit=max&s=c9a55a96805f6d125bfe121631f59916",
                SnapshotUrl = "http://s1.dmcdn.net/QeDrD/1280x720-riP.jpg",
            })
        {
            // Starts the preview with comments collapsed. This runs after the base constructor has
            // finished, so it replaces any value the base assigned.
            AreAllCommentsExpanded = false;


            // Dates run 2016, 2015 and 2014 in list order, newest first. Author titles are
            // numbered 1 to 3 so each entry can be told apart in the view. The text and avatar are
            // the same in all three entries, so layout differences come only from title and date.
            List<Comment> sampleComments = new List<Comment>
            {
                new Comment
                {
                    // This entry shares its author title with the lead comment and differs from it
                    // mainly by date and the missing snapshot.
                    AuthorTitle = "Alex Sample 1 (Snipa)",
                    AuthorEmail = "alex.sample@mail.example",
                    Date = new DateTime(2016, 1, 20),
                    Value = "Kielbasa cow burgdoggen, jerky boudin ham hock ground round capicola turkey buffalo pork loin leberkas salami short loin pig. Strip steak bresaola boudin tri-tip, kielbasa pork spare ribs pork loin pastrami salami alcatra porchetta jowl t-bone. Porchetta frankfurter ribeye tongue, pancetta jowl biltong ground round. Meatball tongue beef ribs kevin chicken porchetta tail pastrami t-bone rump meatloaf spare ribs. Landjaeger cupim shank, andouille chuck jowl jerky. Cupim tri-tip pork loin, drumstick chuck andouille pork chop turducken sausage kevin sirloin. Meatloaf short loin chuck rump, pancetta buffalo chicken shoulder filet mignon.",
                    AuthorAvatarUrl = "https://avatars.example/sample-author.png",
                    ThumbnailUrl = "https://i.guim.co.uk/img/static/sys-images/Guardian/Archive/Search/2012/8/8/1344443411911/Jean-Claude-Van-Damme-008.jpg?w=700&q=55&auto=format&usm=12&fit=max&s=c9a55a96805f6d125bfe121631f59916",
                },
                new Comment
                {
                    AuthorTitle = "Alex Sample 2 (Snipa)",
                    AuthorEmail = "alex.sample@mail.example",
                    Date = new DateTime(2015, 1, 20),
                    Value = "Kielbasa cow burgdoggen, jerky boudin ham hock ground round capicola turkey buffalo pork loin leberkas salami short loin pig. Strip steak bresaola boudin tri-tip, kielbasa pork spare ribs pork loin pastrami salami alcatra porchetta jowl t-bone. Porchetta frankfurter ribeye tongue, pancetta jowl biltong ground round. Meatball tongue beef ribs kevin chicken porchetta tail pastrami t-bone rump meatloaf spare ribs. Landjaeger cupim shank, andouille chuck jowl jerky. Cupim tri-tip pork loin, drumstick chuck andouille pork chop turducken sausage kevin sirloin. Meatloaf short loin chuck rump, pancetta buffalo chicken shoulder filet mignon.",
                    AuthorAvatarUrl = "https://avatars.example/sample-author.png",
                    ThumbnailUrl = "https://i.guim.co.uk/img/static/sys-images/Guardian/Archive/Search/2012/8/8/1344443411911/Jean-Claude-Van-Damme-008.jpg?w=700&q=55&auto=format&usm=12&fit=max&s=c9a55a96805f6d125bfe121631f59916",
                },
                new Comment
                {
                    AuthorTitle = "Alex Sample 3 (Snipa)",
                    AuthorEmail = "alex.sample@mail.example",
                    Date = new DateTime(2014, 1, 20),
                    Value = "Kielbasa cow burgdoggen, jerky boudin ham hock ground round capicola turkey buffalo pork loin leberkas salami short loin pig. Strip steak bresaola boudin tri-tip, kielbasa pork spare ribs pork loin pastrami salami alcatra porchetta jowl t-bone. Porchetta frankfurter ribeye tongue, pancetta jowl biltong ground round. Meatball tongue beef ribs kevin chicken porchetta tail pastrami t-bone rump meatloaf spare ribs. Landjaeger cupim shank, andouille chuck jowl jerky. Cupim tri-tip pork loin, drumstick chuck andouille pork chop turducken sausage kevin sirloin. Meatloaf short loin chuck rump, pancetta buffalo chicken shoulder filet mignon.",
                    AuthorAvatarUrl = "https://avatars.example/sample-author.png",
                    ThumbnailUrl = "https://i.guim.co.uk/img/static/sys-images/Guardian/Archive/Search/2012/8/8/1344443411911/Jean-Claude-Van-Damme-008.jpg?w=700&q=55&auto=format&usm=12&fit=max&s=c9a55a96805f6d125bfe121631f59916",
                }
            };

            // Select wraps each Comment in a new CommentViewModel and keeps list order, so
            // ExpandingComments receives the 2016, 2015 and 2014 entries in that sequence. Nothing
            // is added to ExpandingComments before this call.
            ExpandingComments.AddRange(sampleComments.Select(comment => new CommentViewModel(comment)));
        }
    }
}
