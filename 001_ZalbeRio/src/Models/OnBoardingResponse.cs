/*
 * Onboarding reply made of an IsSuccess flag and Data holding a Guid Id, on top of the shared
 * response fields.
 */
using System;
namespace ZalbeRio.Models
{
    public class OnBoardingResponse : HttpResponse
    {
        public bool IsSuccess { get; set; }
        public OnBoardResponseData Data { get; set; }
    }
    public class OnBoardResponseData
    {
        public Guid Id { get; set; }
    }
}
