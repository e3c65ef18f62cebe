/*
 * Contract for loading a cover image by ISBN into an FFImageLoading view with a success callback,
 * or a placeholder, each in sync and async forms.
 */
using FFImageLoading.Views;
using System;
using System.Threading.Tasks;

namespace MyLibrary.Helpers
{
    public interface IBookjaketsHelper
    {
        void LoadBookjaket(string isbn, ImageViewAsync imageView, Action onSuccess);

        Task LoadBookjaketAsync(string isbn, ImageViewAsync imageView, Action onSuccess);

        void LoadPlaceholder(ImageViewAsync imageView);

        Task LoadPlaceholderAsync(ImageViewAsync imageView);
    }
}
