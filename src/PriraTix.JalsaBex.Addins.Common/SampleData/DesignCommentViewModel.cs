/*
 * Gives the designer a CommentViewModel built either from a caller-supplied Comment or from one
 * fixed sample comment with author, date, long placeholder text and avatar address. Both
 * constructors only forward to the base constructor, so all display logic stays in
 * CommentViewModel.
 */
using PriraTix.JalsaBex.Addins.Common.ViewModels;
using PriraTix.JalsaBex.Data.ExternalServiceObjects;

using System;

namespace PriraTix.JalsaBex.Addins.Common.SampleData
{
    public class DesignCommentViewModel : CommentViewModel
    {
        /// <summary>
        /// Lets a preview pass its own Comment; nothing is added to the base behaviour.
        /// </summary>
        public DesignCommentViewModel(Comment sampleComment)
            : base(sampleComment) 
        {
        } 

        /// <summary>
        /// Builds the sample inline. The date is fixed rather than taken from the clock, so the
        /// rendered timestamp is the same on every run.
        /// </summary>
        public DesignCommentViewModel() 
            : base(new Comment
        {
            AuthorTitle = "Alex Sample (Snipa)",
            AuthorEmail = "alex.sample@mail.example",
            Date = new DateTime(2017, 1, 20),
            Value = "Kielbasa cow burgdoggen, jerky boudin ham hock ground round capicola turkey buffalo pork loin leberkas salami short loin pig. Strip steak bresaola boudin tri-tip, kielbasa pork spare ribs pork loin pastrami salami alcatra porchetta jowl t-bone. Porchetta frankfurter ribeye tongue, pancetta jowl biltong ground round. Meatball tongue beef ribs kevin chicken porchetta tail pastrami t-bone rump meatloaf spare ribs. Landjaeger cupim shank, andouille chuck jowl jerky. Cupim tri-tip pork loin, drumstick chuck andouille pork chop turducken sausage kevin sirloin. Meatloaf short loin chuck rump, pancetta buffalo chicken shoulder filet mignon.",
            AuthorAvatarUrl = "https://avatars.example/sample-author.png"
        })
        {
        }
    }
}
